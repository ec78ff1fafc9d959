namespace Belmeza.WcfService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DwWcfExceptionDetails", Namespace="http://Belmeza.WcfService")]
    public class DwWcfExceptionDetails : object {
        
        private string MessageField;
        
        private bool SessionInvalidField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get => this.MessageField;
            set => this.MessageField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SessionInvalid {
            get => this.SessionInvalidField;
            set => this.SessionInvalidField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DwInfo", Namespace="http://Belmeza.WcfService")]
    public class DwInfo : object {
        
        private string dwVersionField;
        
        private string machineNameField;
        
        private string programNameField;
        
        private string userNameField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dwVersion {
            get => this.dwVersionField;
            set => this.dwVersionField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string machineName {
            get => this.machineNameField;
            set => this.machineNameField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string programName {
            get => this.programNameField;
            set => this.programNameField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userName {
            get => this.userNameField;
            set => this.userNameField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AppData", Namespace="http://Belmeza.WcfService")]
    public class AppData : object {
        
        private int commandField;
        
        private string jsonField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int command {
            get => this.commandField;
            set => this.commandField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string json {
            get => this.jsonField;
            set => this.jsonField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AttrListItem", Namespace="http://Belmeza.WcfService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(cLinkSyncRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(xmlListT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(searchT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(attrVarTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(dataTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwWcfExceptionDetails))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AppData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AttrListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VariableListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VariableListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FormulaListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FormulaListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(int[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(string[]))]
    public class AttrListItem : object {
        
        private dataTypeT dataTypeField;
        
        private bool foundField;
        
        private string nameField;
        
        private object valueField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public dataTypeT dataType {
            get => this.dataTypeField;
            set => this.dataTypeField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool found {
            get => this.foundField;
            set => this.foundField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public object value {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cLinkSyncRequest", Namespace="http://schemas.datacontract.org/2004/07/Belmeza.Utility.Basics.LinkSync")]
    public class cLinkSyncRequest : object {
        
        private int iOtParentField;
        
        private string keywordFilterField;
        
        private string[] parentCodesField;
        
        private bool storeField;
        
        private bool useRegexField;
        
        private bool webField;

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int iOtParent {
            get => this.iOtParentField;
            set => this.iOtParentField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string keywordFilter {
            get => this.keywordFilterField;
            set => this.keywordFilterField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string[] parentCodes {
            get => this.parentCodesField;
            set => this.parentCodesField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool store {
            get => this.storeField;
            set => this.storeField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool useRegex {
            get => this.useRegexField;
            set => this.useRegexField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool web {
            get => this.webField;
            set => this.webField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VariableListItem", Namespace="http://Belmeza.WcfService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(cLinkSyncRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(xmlListT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(searchT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(attrVarTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(dataTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwWcfExceptionDetails))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AppData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AttrListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AttrListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VariableListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FormulaListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FormulaListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(int[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(string[]))]
    public class VariableListItem : object {
        
        private string nameField;
        
        private object valueField;
        
        private attrVarTypeT varTypeField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public object value {
            get => this.valueField;
            set => this.valueField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public attrVarTypeT varType {
            get => this.varTypeField;
            set => this.varTypeField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FormulaListItem", Namespace="http://Belmeza.WcfService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(cLinkSyncRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(xmlListT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(searchT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(attrVarTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(dataTypeT))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwWcfExceptionDetails))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DwInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AppData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AttrListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AttrListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VariableListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(VariableListItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(FormulaListItem[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(OverrideCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ListCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(int[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(string[]))]
    public class FormulaListItem : object {
        
        private dataTypeT dataTypeField;
        
        private string formulaField;
        
        private bool foundField;
        
        private object valueField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public dataTypeT dataType {
            get => this.dataTypeField;
            set => this.dataTypeField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string formula {
            get => this.formulaField;
            set => this.formulaField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool found {
            get => this.foundField;
            set => this.foundField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public object value {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OverrideCondition", Namespace="http://Belmeza.WcfService")]
    public class OverrideCondition : object {
        
        private string codeField;
        
        private string conditionField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code {
            get => this.codeField;
            set => this.codeField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string condition {
            get => this.conditionField;
            set => this.conditionField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ListCondition", Namespace="http://Belmeza.WcfService")]
    public class ListCondition : object {
        
        private string codeField;
        
        private string valueField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code {
            get => this.codeField;
            set => this.codeField = value;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string value {
            get => this.valueField;
            set => this.valueField = value;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Logon", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class LogonRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public string userName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public string password;

        public LogonRequest() {
        }

        public LogonRequest(string userName, string password) {
            this.userName = userName;
            this.password = password;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LogonResponse", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class LogonResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public bool LogonResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public string sessionToken;

        public LogonResponse() {
        }

        public LogonResponse(bool LogonResult, string sessionToken) {
            this.LogonResult = LogonResult;
            this.sessionToken = sessionToken;
        }
    }
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConnectDwProject", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class ConnectDwProjectRequest {
        
        public ConnectDwProjectRequest() {
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConnectDwProjectResponse", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class ConnectDwProjectResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public bool ConnectDwProjectResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public string sessionToken;

        public ConnectDwProjectResponse() {
        }

        public ConnectDwProjectResponse(bool ConnectDwProjectResult, string sessionToken) {
            this.ConnectDwProjectResult = ConnectDwProjectResult;
            this.sessionToken = sessionToken;
        }
    }
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttributes", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetAttributesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public string sessionToken;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public AttrListItem[] attrList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=2)]
        public VariableListItem[] variableList;

        public GetAttributesRequest() {
        }

        public GetAttributesRequest(string sessionToken, AttrListItem[] attrList, VariableListItem[] variableList) {
            this.sessionToken = sessionToken;
            this.attrList = attrList;
            this.variableList = variableList;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttributesResponse", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetAttributesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public bool GetAttributesResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public AttrListItem[] attrList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=2)]
        public VariableListItem[] variableList;

        public GetAttributesResponse() {
        }

        public GetAttributesResponse(bool GetAttributesResult, AttrListItem[] attrList, VariableListItem[] variableList) {
            this.GetAttributesResult = GetAttributesResult;
            this.attrList = attrList;
            this.variableList = variableList;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttributesWithFormula", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetAttributesWithFormulaRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public string sessionToken;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public AttrListItem[] attrList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=2)]
        public FormulaListItem[] formulaList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=3)]
        public VariableListItem[] variableList;

        public GetAttributesWithFormulaRequest() {
        }

        public GetAttributesWithFormulaRequest(string sessionToken, AttrListItem[] attrList, FormulaListItem[] formulaList, VariableListItem[] variableList) {
            this.sessionToken = sessionToken;
            this.attrList = attrList;
            this.formulaList = formulaList;
            this.variableList = variableList;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttributesWithFormulaResponse", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetAttributesWithFormulaResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public bool GetAttributesWithFormulaResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public AttrListItem[] attrList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=2)]
        public FormulaListItem[] formulaList;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=3)]
        public VariableListItem[] variableList;

        public GetAttributesWithFormulaResponse() {
        }

        public GetAttributesWithFormulaResponse(bool GetAttributesWithFormulaResult, AttrListItem[] attrList, FormulaListItem[] formulaList, VariableListItem[] variableList) {
            this.GetAttributesWithFormulaResult = GetAttributesWithFormulaResult;
            this.attrList = attrList;
            this.formulaList = formulaList;
            this.variableList = variableList;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChunk", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetChunkRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public string sessionToken;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public int handle;

        public GetChunkRequest() {
        }

        public GetChunkRequest(string sessionToken, int handle) {
            this.sessionToken = sessionToken;
            this.handle = handle;
        }
    }
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetChunkResponse", WrapperNamespace="http://Belmeza.WcfService", IsWrapped=true)]
    public class GetChunkResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=0)]
        public int GetChunkResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Belmeza.WcfService", Order=1)]
        public byte[] b;

        public GetChunkResponse() {
        }

        public GetChunkResponse(int GetChunkResult, byte[] b) {
            this.GetChunkResult = GetChunkResult;
            this.b = b;
        }
    }
}
