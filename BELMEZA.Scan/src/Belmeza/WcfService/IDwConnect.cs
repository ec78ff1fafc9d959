namespace Belmeza.WcfService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Belmeza.WcfService", ConfigurationName="Belmeza.WcfService.IDwConnect")]
    public interface IDwConnect {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Logon", ReplyAction="http://Belmeza.WcfService/IDwConnect/LogonResponse")]
        Belmeza.WcfService.LogonResponse Logon(Belmeza.WcfService.LogonRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Logon", ReplyAction="http://Belmeza.WcfService/IDwConnect/LogonResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.LogonResponse> LogonAsync(Belmeza.WcfService.LogonRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/ConnectDwProject", ReplyAction="http://Belmeza.WcfService/IDwConnect/ConnectDwProjectResponse")]
        Belmeza.WcfService.ConnectDwProjectResponse ConnectDwProject(Belmeza.WcfService.ConnectDwProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/ConnectDwProject", ReplyAction="http://Belmeza.WcfService/IDwConnect/ConnectDwProjectResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.ConnectDwProjectResponse> ConnectDwProjectAsync(Belmeza.WcfService.ConnectDwProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/Logoff")]
        void Logoff(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/Logoff")]
        System.Threading.Tasks.Task LogoffAsync(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/SetDataLanguage")]
        void SetDataLanguage(string sessionToken, string code);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/SetDataLanguage")]
        System.Threading.Tasks.Task SetDataLanguageAsync(string sessionToken, string code);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetError", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetErrorResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetErrorDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string GetError(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetError", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetErrorResponse")]
        System.Threading.Tasks.Task<string> GetErrorAsync(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Ping", ReplyAction="http://Belmeza.WcfService/IDwConnect/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/PingDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool Ping(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Ping", ReplyAction="http://Belmeza.WcfService/IDwConnect/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetDwInfo", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetDwInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetDwInfoDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        Belmeza.WcfService.DwInfo GetDwInfo(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetDwInfo", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetDwInfoResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.DwInfo> GetDwInfoAsync(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/AppDataRequest", ReplyAction="http://Belmeza.WcfService/IDwConnect/AppDataRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/AppDataRequestDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        Belmeza.WcfService.AppData AppDataRequest(string sessionToken, Belmeza.WcfService.AppData appData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/AppDataRequest", ReplyAction="http://Belmeza.WcfService/IDwConnect/AppDataRequestResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.AppData> AppDataRequestAsync(string sessionToken, Belmeza.WcfService.AppData appData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetProjectName", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetProjectNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetProjectNameDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string GetProjectName(string sessionToken, int projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetProjectName", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetProjectNameResponse")]
        System.Threading.Tasks.Task<string> GetProjectNameAsync(string sessionToken, int projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetAttributes", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetAttributesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetAttributesDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        Belmeza.WcfService.GetAttributesResponse GetAttributes(Belmeza.WcfService.GetAttributesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetAttributes", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetAttributesResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.GetAttributesResponse> GetAttributesAsync(Belmeza.WcfService.GetAttributesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetAttributesWithFormula", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetAttributesWithFormulaResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetAttributesWithFormulaDwWcfExceptionDetailsFault" +
            "", Name="DwWcfExceptionDetails")]
        Belmeza.WcfService.GetAttributesWithFormulaResponse GetAttributesWithFormula(Belmeza.WcfService.GetAttributesWithFormulaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetAttributesWithFormula", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetAttributesWithFormulaResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.GetAttributesWithFormulaResponse> GetAttributesWithFormulaAsync(Belmeza.WcfService.GetAttributesWithFormulaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SetContext", ReplyAction="http://Belmeza.WcfService/IDwConnect/SetContextResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/SetContextDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        void SetContext(string sessionToken, Belmeza.WcfService.VariableListItem[] contextList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SetContext", ReplyAction="http://Belmeza.WcfService/IDwConnect/SetContextResponse")]
        System.Threading.Tasks.Task SetContextAsync(string sessionToken, Belmeza.WcfService.VariableListItem[] contextList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetString", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetStringResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetStringDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string GetString(string sessionToken, Belmeza.WcfService.xmlListT listType, string request, string systemInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetString", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetStringResponse")]
        System.Threading.Tasks.Task<string> GetStringAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string request, string systemInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Search", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/SearchDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int[] Search(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/Search", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchResponse")]
        System.Threading.Tasks.Task<int[]> SearchAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetList", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetListDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string GetList(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetList", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetListResponse")]
        System.Threading.Tasks.Task<string> GetListAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetListExt", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetListExtResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetListExtDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string GetListExt(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetListExt", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetListExtResponse")]
        System.Threading.Tasks.Task<string> GetListExtAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SearchGetList", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchGetListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/SearchGetListDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        string SearchGetList(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SearchGetList", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchGetListResponse")]
        System.Threading.Tasks.Task<string> SearchGetListAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateList", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/CreateListDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int CreateList(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateList", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateListResponse")]
        System.Threading.Tasks.Task<int> CreateListAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateListExt", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateListExtResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/CreateListExtDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int CreateListExt(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateListExt", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateListExtResponse")]
        System.Threading.Tasks.Task<int> CreateListExtAsync(string sessionToken, Belmeza.WcfService.xmlListT listType, string excelOutputCode, int[] parentIds, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SearchCreateList", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchCreateListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/SearchCreateListDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int SearchCreateList(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SearchCreateList", ReplyAction="http://Belmeza.WcfService/IDwConnect/SearchCreateListResponse")]
        System.Threading.Tasks.Task<int> SearchCreateListAsync(string sessionToken, Belmeza.WcfService.searchT searchType, string searchCode, Belmeza.WcfService.OverrideCondition[] overrideCondition, Belmeza.WcfService.xmlListT listType, string excelOutputCode, Belmeza.WcfService.ListCondition[] listCondition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateLinkList", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateLinkListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/CreateLinkListDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int CreateLinkList(string sessionToken, Belmeza.WcfService.cLinkSyncRequest linkSyncRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CreateLinkList", ReplyAction="http://Belmeza.WcfService/IDwConnect/CreateLinkListResponse")]
        System.Threading.Tasks.Task<int> CreateLinkListAsync(string sessionToken, Belmeza.WcfService.cLinkSyncRequest linkSyncRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetChunk", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetChunkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetChunkDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        Belmeza.WcfService.GetChunkResponse GetChunk(Belmeza.WcfService.GetChunkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetChunk", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetChunkResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.GetChunkResponse> GetChunkAsync(Belmeza.WcfService.GetChunkRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetStream", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/GetStreamDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        System.IO.Stream GetStream(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/GetStream", ReplyAction="http://Belmeza.WcfService/IDwConnect/GetStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetStreamAsync(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/ReleaseStream", ReplyAction="http://Belmeza.WcfService/IDwConnect/ReleaseStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/ReleaseStreamDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        void ReleaseStream(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/ReleaseStream", ReplyAction="http://Belmeza.WcfService/IDwConnect/ReleaseStreamResponse")]
        System.Threading.Tasks.Task ReleaseStreamAsync(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SetChunkSize", ReplyAction="http://Belmeza.WcfService/IDwConnect/SetChunkSizeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/SetChunkSizeDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        void SetChunkSize(string sessionToken, int bytes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/SetChunkSize", ReplyAction="http://Belmeza.WcfService/IDwConnect/SetChunkSizeResponse")]
        System.Threading.Tasks.Task SetChunkSizeAsync(string sessionToken, int bytes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/OpenFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/OpenFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/OpenFileDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int OpenFile(string sessionToken, int projectId, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/OpenFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/OpenFileResponse")]
        System.Threading.Tasks.Task<int> OpenFileAsync(string sessionToken, int projectId, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/OpenFileZipped", ReplyAction="http://Belmeza.WcfService/IDwConnect/OpenFileZippedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/OpenFileZippedDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int OpenFileZipped(string sessionToken, int projectId, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/OpenFileZipped", ReplyAction="http://Belmeza.WcfService/IDwConnect/OpenFileZippedResponse")]
        System.Threading.Tasks.Task<int> OpenFileZippedAsync(string sessionToken, int projectId, string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_string", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringResponse")]
        Belmeza.WcfService.AttrListItem testReturnAttrListItem_string(string v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_string", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_stringAsync(string v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_int", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_intResponse")]
        Belmeza.WcfService.AttrListItem testReturnAttrListItem_int(int v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_int", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_intResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_intAsync(int v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_double", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_doubleResponse")]
        Belmeza.WcfService.AttrListItem testReturnAttrListItem_double(double v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_double", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_doubleResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem> testReturnAttrListItem_doubleAsync(double v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringArray", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringArrayResponse")]
        Belmeza.WcfService.AttrListItem[] testReturnAttrListItem_stringArray(string[] v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringArray", ReplyAction="http://Belmeza.WcfService/IDwConnect/testReturnAttrListItem_stringArrayResponse")]
        System.Threading.Tasks.Task<Belmeza.WcfService.AttrListItem[]> testReturnAttrListItem_stringArrayAsync(string[] v);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUploadDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/BeginUploadDataDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int BeginUploadData(string sessionToken, string dataFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUpLogo", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUpLogoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/BeginUpLogoDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int BeginUpLogo(string sessionToken, string imageFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUpLink", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUpLinkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/BeginUpLinkDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int BeginUpLink(string sessionToken, string linkFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUploadDataResponse")]
        System.Threading.Tasks.Task<int> BeginUploadDataAsync(string sessionToken, string dataFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadMetaData", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadMetaDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/UploadMetaDataDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool UploadMetaData(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadMetaData", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadMetaDataResponse")]
        System.Threading.Tasks.Task<bool> UploadMetaDataAsync(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadMetaData2", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadMetaData2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/UploadMetaData2DwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool UploadMetaData2(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode, string externStatusCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadMetaData2", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadMetaData2Response")]
        System.Threading.Tasks.Task<bool> UploadMetaData2Async(string sessionToken, int handle, string name, string description, string[] info, string application, string statusCode, string externStatusCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadChunk", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadChunkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/UploadChunkDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool UploadChunk(string sessionToken, int handle, byte[] b, int count);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/UploadChunk", ReplyAction="http://Belmeza.WcfService/IDwConnect/UploadChunkResponse")]
        System.Threading.Tasks.Task<bool> UploadChunkAsync(string sessionToken, int handle, byte[] b, int count);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/EndUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/EndUploadDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/EndUploadDataDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int EndUploadData(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/EndUpLogo")]
        void EndUpLogo(string sessionToken, int handle, int id, int iOt);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://Belmeza.WcfService/IDwConnect/EndUpLink")]
        void EndUpLink(string sessionToken, int handle, int id, int iOt, string name, string url, string description, string keywords, string info, int flags);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/EndUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/EndUploadDataResponse")]
        System.Threading.Tasks.Task<int> EndUploadDataAsync(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CancelUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/CancelUploadDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/CancelUploadDataDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool CancelUploadData(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CancelUploadData", ReplyAction="http://Belmeza.WcfService/IDwConnect/CancelUploadDataResponse")]
        System.Threading.Tasks.Task<bool> CancelUploadDataAsync(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUploadFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/BeginUploadFileDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        int BeginUploadFile(string sessionToken, int dataHandle, string fName, string description);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/BeginUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/BeginUploadFileResponse")]
        System.Threading.Tasks.Task<int> BeginUploadFileAsync(string sessionToken, int dataHandle, string fName, string description);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/EndUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/EndUploadFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/EndUploadFileDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool EndUploadFile(string sessionToken, int handle, string handlingCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/EndUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/EndUploadFileResponse")]
        System.Threading.Tasks.Task<bool> EndUploadFileAsync(string sessionToken, int handle, string handlingCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CancelUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/CancelUploadFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Belmeza.WcfService.DwWcfExceptionDetails), Action="http://Belmeza.WcfService/IDwConnect/CancelUploadFileDwWcfExceptionDetailsFault", Name="DwWcfExceptionDetails")]
        bool CancelUploadFile(string sessionToken, int handle);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Belmeza.WcfService/IDwConnect/CancelUploadFile", ReplyAction="http://Belmeza.WcfService/IDwConnect/CancelUploadFileResponse")]
        System.Threading.Tasks.Task<bool> CancelUploadFileAsync(string sessionToken, int handle);
    }
}
