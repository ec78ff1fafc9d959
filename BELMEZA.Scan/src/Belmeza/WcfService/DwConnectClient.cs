namespace Belmeza.WcfService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public class DwConnectClient : System.ServiceModel.ClientBase<IDwConnect>, IDwConnect {
        
        public DwConnectClient() : 
                base(DwConnectClient.GetDefaultBinding(), DwConnectClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BasicHttpBinding_IDwConnect.ToString();
        }
        
        public DwConnectClient(EndpointConfiguration endpointConfiguration) : 
                base(DwConnectClient.GetBindingForEndpoint(endpointConfiguration), DwConnectClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public DwConnectClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(DwConnectClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public DwConnectClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(DwConnectClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public DwConnectClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Belmeza.WcfService.LogonResponse Belmeza.WcfService.IDwConnect.Logon(Belmeza.WcfService.LogonRequest request) {
            return base.Channel.Logon(request);
        }
        
        public bool Logon(string userName, string password, out string sessionToken) {
            Belmeza.WcfService.LogonRequest inValue = new Belmeza.WcfService.LogonRequest();
            inValue.userName = userName;
            inValue.password = password;
            Belmeza.WcfService.LogonResponse retVal = ((Belmeza.WcfService.IDwConnect)(this)).Logon(inValue);
            sessionToken = retVal.sessionToken;
            return retVal.LogonResult;
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.LogonResponse> LogonAsync(Belmeza.WcfService.LogonRequest request) {
            return base.Channel.LogonAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Belmeza.WcfService.ConnectDwProjectResponse Belmeza.WcfService.IDwConnect.ConnectDwProject(Belmeza.WcfService.ConnectDwProjectRequest request) {
            return base.Channel.ConnectDwProject(request);
        }
        
        public bool ConnectDwProject(out string sessionToken) {
            Belmeza.WcfService.ConnectDwProjectRequest inValue = new Belmeza.WcfService.ConnectDwProjectRequest();
            Belmeza.WcfService.ConnectDwProjectResponse retVal = ((Belmeza.WcfService.IDwConnect)(this)).ConnectDwProject(inValue);
            sessionToken = retVal.sessionToken;
            return retVal.ConnectDwProjectResult;
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.ConnectDwProjectResponse> ConnectDwProjectAsync(Belmeza.WcfService.ConnectDwProjectRequest request) {
            return base.Channel.ConnectDwProjectAsync(request);
        }
        
        public void Logoff(string sessionToken) {
            base.Channel.Logoff(sessionToken);
        }
        
        public System.Threading.Tasks.Task LogoffAsync(string sessionToken) {
            return base.Channel.LogoffAsync(sessionToken);
        }
        
        public void SetDataLanguage(string sessionToken, string code) {
            base.Channel.SetDataLanguage(sessionToken, code);
        }
        
        public System.Threading.Tasks.Task SetDataLanguageAsync(string sessionToken, string code) {
            return base.Channel.SetDataLanguageAsync(sessionToken, code);
        }
        
        public string GetError(string sessionToken) {
            return base.Channel.GetError(sessionToken);
        }
        
        public System.Threading.Tasks.Task<string> GetErrorAsync(string sessionToken) {
            return base.Channel.GetErrorAsync(sessionToken);
        }
        
        public bool Ping(string sessionToken) {
            return base.Channel.Ping(sessionToken);
        }
        
        public System.Threading.Tasks.Task<bool> PingAsync(string sessionToken) {
            return base.Channel.PingAsync(sessionToken);
        }
        
        public Belmeza.WcfService.DwInfo GetDwInfo(string sessionToken) {
            return base.Channel.GetDwInfo(sessionToken);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.DwInfo> GetDwInfoAsync(string sessionToken) {
            return base.Channel.GetDwInfoAsync(sessionToken);
        }
        
        public Belmeza.WcfService.AppData AppDataRequest(string sessionToken, Belmeza.WcfService.AppData appData) {
            return base.Channel.AppDataRequest(sessionToken, appData);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.AppData> AppDataRequestAsync(string sessionToken, Belmeza.WcfService.AppData appData) {
            return base.Channel.AppDataRequestAsync(sessionToken, appData);
        }
        
        public string GetProjectName(string sessionToken, int projectId) {
            return base.Channel.GetProjectName(sessionToken, projectId);
        }
        
        public System.Threading.Tasks.Task<string> GetProjectNameAsync(string sessionToken, int projectId) {
            return base.Channel.GetProjectNameAsync(sessionToken, projectId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Belmeza.WcfService.GetAttributesResponse Belmeza.WcfService.IDwConnect.GetAttributes(Belmeza.WcfService.GetAttributesRequest request) {
            return base.Channel.GetAttributes(request);
        }
        
        public bool GetAttributes(string sessionToken, ref Belmeza.WcfService.AttrListItem[] attrList, ref Belmeza.WcfService.VariableListItem[] variableList) {
            Belmeza.WcfService.GetAttributesRequest inValue = new Belmeza.WcfService.GetAttributesRequest();
            inValue.sessionToken = sessionToken;
            inValue.attrList = attrList;
            inValue.variableList = variableList;
            Belmeza.WcfService.GetAttributesResponse retVal = ((Belmeza.WcfService.IDwConnect)(this)).GetAttributes(inValue);
            attrList = retVal.attrList;
            variableList = retVal.variableList;
            return retVal.GetAttributesResult;
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.GetAttributesResponse> GetAttributesAsync(Belmeza.WcfService.GetAttributesRequest request) {
            return base.Channel.GetAttributesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Belmeza.WcfService.GetAttributesWithFormulaResponse Belmeza.WcfService.IDwConnect.GetAttributesWithFormula(Belmeza.WcfService.GetAttributesWithFormulaRequest request) {
            return base.Channel.GetAttributesWithFormula(request);
        }
        
        public bool GetAttributesWithFormula(string sessionToken, ref Belmeza.WcfService.AttrListItem[] attrList, ref Belmeza.WcfService.FormulaListItem[] formulaList, ref Belmeza.WcfService.VariableListItem[] variableList) {
            Belmeza.WcfService.GetAttributesWithFormulaRequest inValue = new Belmeza.WcfService.GetAttributesWithFormulaRequest();
            inValue.sessionToken = sessionToken;
            inValue.attrList = attrList;
            inValue.formulaList = formulaList;
            inValue.variableList = variableList;
            Belmeza.WcfService.GetAttributesWithFormulaResponse retVal = ((Belmeza.WcfService.IDwConnect)(this)).GetAttributesWithFormula(inValue);
            attrList = retVal.attrList;
            formulaList = retVal.formulaList;
            variableList = retVal.variableList;
            return retVal.GetAttributesWithFormulaResult;
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.GetAttributesWithFormulaResponse> GetAttributesWithFormulaAsync(Belmeza.WcfService.GetAttributesWithFormulaRequest request) {
            return base.Channel.GetAttributesWithFormulaAsync(request);
        }
        
        public void SetContext(string sessionToken, Belmeza.WcfService.VariableListItem[] contextList) {
            base.Channel.SetContext(sessionToken, contextList);
        }
        
        public System.Threading.Tasks.Task SetContextAsync(string sessionToken, Belmeza.WcfService.VariableListItem[] contextList) {
            return base.Channel.SetContextAsync(sessionToken, contextList);
        }
        
        public string GetString(string sessionToken, Belmeza.WcfService.xmlListT listType, string request, string systemInfo) {
            return base.Channel.GetString(sessionToken, listType, request, systemInfo);
        }
        
        public System.Threading.Tasks.Task<string> GetStringAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string request, string systemInfo) {
            return base.Channel.GetStringAsync(sessionToken, listType, request, systemInfo);
        }
        
        public int[] Search(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition) {
            return base.Channel.Search(sessionToken, searchType, searchCode, overrideCondition);
        }
        
        public System.Threading.Tasks.Task<int[]> SearchAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition) {
            return base.Channel.SearchAsync(sessionToken, searchType, searchCode, overrideCondition);
        }
        
        public string GetList(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds) {
            return base.Channel.GetList(sessionToken, listType, excelOutputCode, parentIds);
        }
        
        public System.Threading.Tasks.Task<string> GetListAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds) {
            return base.Channel.GetListAsync(sessionToken, listType, excelOutputCode, parentIds);
        }
        
        public string GetListExt(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.GetListExt(sessionToken, listType, excelOutputCode, parentIds, listCondition);
        }
        
        public System.Threading.Tasks.Task<string> GetListExtAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.GetListExtAsync(sessionToken, listType, excelOutputCode, parentIds, listCondition);
        }
        
        public string SearchGetList(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.SearchGetList(sessionToken, searchType, searchCode, overrideCondition, listType, excelOutputCode, listCondition);
        }
        
        public System.Threading.Tasks.Task<string> SearchGetListAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.SearchGetListAsync(sessionToken, searchType, searchCode, overrideCondition, listType, excelOutputCode, listCondition);
        }
        
        public int CreateList(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds) {
            return base.Channel.CreateList(sessionToken, listType, excelOutputCode, parentIds);
        }
        
        public System.Threading.Tasks.Task<int> CreateListAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds) {
            return base.Channel.CreateListAsync(sessionToken, listType, excelOutputCode, parentIds);
        }
        
        public int CreateListExt(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.CreateListExt(sessionToken, listType, excelOutputCode, parentIds, listCondition);
        }
        
        public System.Threading.Tasks.Task<int> CreateListExtAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.CreateListExtAsync(sessionToken, listType, excelOutputCode, parentIds, listCondition);
        }
        
        public int SearchCreateList(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.SearchCreateList(sessionToken, searchType, searchCode, overrideCondition, listType, excelOutputCode, listCondition);
        }
        
        public System.Threading.Tasks.Task<int> SearchCreateListAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition) {
            return base.Channel.SearchCreateListAsync(sessionToken, searchType, searchCode, overrideCondition, listType, excelOutputCode, listCondition);
        }
        
        public int CreateLinkList(string sessionToken, Belmeza.WcfService.cLinkSyncRequest linkSyncRequest) {
            return base.Channel.CreateLinkList(sessionToken, linkSyncRequest);
        }
        
        public System.Threading.Tasks.Task<int> CreateLinkListAsync(string sessionToken, Belmeza.WcfService.cLinkSyncRequest linkSyncRequest) {
            return base.Channel.CreateLinkListAsync(sessionToken, linkSyncRequest);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Belmeza.WcfService.GetChunkResponse Belmeza.WcfService.IDwConnect.GetChunk(Belmeza.WcfService.GetChunkRequest request) {
            return base.Channel.GetChunk(request);
        }
        
        public int GetChunk(string sessionToken, int handle, out byte[] b) {
            Belmeza.WcfService.GetChunkRequest inValue = new Belmeza.WcfService.GetChunkRequest();
            inValue.sessionToken = sessionToken;
            inValue.handle = handle;
            Belmeza.WcfService.GetChunkResponse retVal = ((Belmeza.WcfService.IDwConnect)(this)).GetChunk(inValue);
            b = retVal.b;
            return retVal.GetChunkResult;
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.GetChunkResponse> GetChunkAsync(Belmeza.WcfService.GetChunkRequest request) {
            return base.Channel.GetChunkAsync(request);
        }
        
        public System.IO.Stream GetStream(string sessionToken, int handle) {
            return base.Channel.GetStream(sessionToken, handle);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> GetStreamAsync(string sessionToken, int handle) {
            return base.Channel.GetStreamAsync(sessionToken, handle);
        }
        
        public void ReleaseStream(string sessionToken, int handle) {
            base.Channel.ReleaseStream(sessionToken, handle);
        }
        
        public System.Threading.Tasks.Task ReleaseStreamAsync(string sessionToken, int handle) {
            return base.Channel.ReleaseStreamAsync(sessionToken, handle);
        }
        
        public void SetChunkSize(string sessionToken, int bytes) {
            base.Channel.SetChunkSize(sessionToken, bytes);
        }
        
        public System.Threading.Tasks.Task SetChunkSizeAsync(string sessionToken, int bytes) {
            return base.Channel.SetChunkSizeAsync(sessionToken, bytes);
        }
        
        public int OpenFile(string sessionToken, int projectId, string path) {
            return base.Channel.OpenFile(sessionToken, projectId, path);
        }
        
        public System.Threading.Tasks.Task<int> OpenFileAsync(string sessionToken, int projectId, string path) {
            return base.Channel.OpenFileAsync(sessionToken, projectId, path);
        }
        
        public int OpenFileZipped(string sessionToken, int projectId, string path) {
            return base.Channel.OpenFileZipped(sessionToken, projectId, path);
        }
        
        public System.Threading.Tasks.Task<int> OpenFileZippedAsync(string sessionToken, int projectId, string path) {
            return base.Channel.OpenFileZippedAsync(sessionToken, projectId, path);
        }
        
        public Belmeza.WcfService.AttrListItem testReturnAttrListItem_string(string v) {
            return base.Channel.testReturnAttrListItem_string(v);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_stringAsync(string v) {
            return base.Channel.testReturnAttrListItem_stringAsync(v);
        }
        
        public Belmeza.WcfService.AttrListItem testReturnAttrListItem_int(int v) {
            return base.Channel.testReturnAttrListItem_int(v);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_intAsync(int v) {
            return base.Channel.testReturnAttrListItem_intAsync(v);
        }
        
        public Belmeza.WcfService.AttrListItem testReturnAttrListItem_double(double v) {
            return base.Channel.testReturnAttrListItem_double(v);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_doubleAsync(double v) {
            return base.Channel.testReturnAttrListItem_doubleAsync(v);
        }
        
        public Belmeza.WcfService.AttrListItem[] testReturnAttrListItem_stringArray(string[] v) {
            return base.Channel.testReturnAttrListItem_stringArray(v);
        }
        
        public System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem[]> testReturnAttrListItem_stringArrayAsync(string[] v) {
            return base.Channel.testReturnAttrListItem_stringArrayAsync(v);
        }
        
        public int BeginUploadData(string sessionToken, string dataFileName) {
            return base.Channel.BeginUploadData(sessionToken, dataFileName);
        }
        
        public int BeginUpLogo(string sessionToken, string imageFileName) {
            return base.Channel.BeginUpLogo(sessionToken, imageFileName);
        }
        
        public int BeginUpLink(string sessionToken, string linkFileName) {
            return base.Channel.BeginUpLink(sessionToken, linkFileName);
        }
        
        public System.Threading.Tasks.Task<int> BeginUploadDataAsync(string sessionToken, string dataFileName) {
            return base.Channel.BeginUploadDataAsync(sessionToken, dataFileName);
        }
        
        public bool UploadMetaData(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode) {
            return base.Channel.UploadMetaData(sessionToken, handle, name, description, info, application, statusCode);
        }
        
        public System.Threading.Tasks.Task<bool> UploadMetaDataAsync(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode) {
            return base.Channel.UploadMetaDataAsync(sessionToken, handle, name, description, info, application, statusCode);
        }
        
        public bool UploadMetaData2(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode, string externStatusCode) {
            return base.Channel.UploadMetaData2(sessionToken, handle, name, description, info, application, statusCode, externStatusCode);
        }
        
        public System.Threading.Tasks.Task<bool> UploadMetaData2Async(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode, string externStatusCode) {
            return base.Channel.UploadMetaData2Async(sessionToken, handle, name, description, info, application, statusCode, externStatusCode);
        }
        
        public bool UploadChunk(string sessionToken, int handle, byte[] b, int count) {
            return base.Channel.UploadChunk(sessionToken, handle, b, count);
        }
        
        public System.Threading.Tasks.Task<bool> UploadChunkAsync(string sessionToken, int handle, byte[] b, int count) {
            return base.Channel.UploadChunkAsync(sessionToken, handle, b, count);
        }
        
        public int EndUploadData(string sessionToken, int handle) {
            return base.Channel.EndUploadData(sessionToken, handle);
        }
        
        public void EndUpLogo(string sessionToken, int handle, int id, int iOt) {
            base.Channel.EndUpLogo(sessionToken, handle, id, iOt);
        }
        
        public void EndUpLink(string sessionToken, int handle, int id, int iOt, string name, string url, string description, string keywords, string info, int flags) {
            base.Channel.EndUpLink(sessionToken, handle, id, iOt, name, url, description, keywords, info, flags);
        }
        
        public System.Threading.Tasks.Task<int> EndUploadDataAsync(string sessionToken, int handle) {
            return base.Channel.EndUploadDataAsync(sessionToken, handle);
        }
        
        public bool CancelUploadData(string sessionToken, int handle) {
            return base.Channel.CancelUploadData(sessionToken, handle);
        }
        
        public System.Threading.Tasks.Task<bool> CancelUploadDataAsync(string sessionToken, int handle) {
            return base.Channel.CancelUploadDataAsync(sessionToken, handle);
        }
        
        public int BeginUploadFile(string sessionToken, int dataHandle, string fName, string description) {
            return base.Channel.BeginUploadFile(sessionToken, dataHandle, fName, description);
        }
        
        public System.Threading.Tasks.Task<int> BeginUploadFileAsync(string sessionToken, int dataHandle, string fName, string description) {
            return base.Channel.BeginUploadFileAsync(sessionToken, dataHandle, fName, description);
        }
        
        public bool EndUploadFile(string sessionToken, int handle, string handlingCode) {
            return base.Channel.EndUploadFile(sessionToken, handle, handlingCode);
        }
        
        public System.Threading.Tasks.Task<bool> EndUploadFileAsync(string sessionToken, int handle, string handlingCode) {
            return base.Channel.EndUploadFileAsync(sessionToken, handle, handlingCode);
        }
        
        public bool CancelUploadFile(string sessionToken, int handle) {
            return base.Channel.CancelUploadFile(sessionToken, handle);
        }
        
        public System.Threading.Tasks.Task<bool> CancelUploadFileAsync(string sessionToken, int handle) {
            return base.Channel.CancelUploadFileAsync(sessionToken, handle);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IDwConnect)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IDwConnect)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:52424/Belmeza.WcfService.svc");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return DwConnectClient.GetBindingForEndpoint(EndpointConfiguration.BasicHttpBinding_IDwConnect);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return DwConnectClient.GetEndpointAddress(EndpointConfiguration.BasicHttpBinding_IDwConnect);
        }
        
        public enum EndpointConfiguration {
            
            BasicHttpBinding_IDwConnect,
        }
    }
}
