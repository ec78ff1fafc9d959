namespace Belmeza.WcfService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="attrVarTypeT", Namespace="http://schemas.datacontract.org/2004/07/Belmeza.Utility.Communication")]
    public enum attrVarTypeT : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Project = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Person = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Company = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Event = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Product = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivityGroup = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Activity = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivityMilestone = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProductCode = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CompanyCustCode = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CompanySupplCode = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PersonCode = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProjectCode = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LbDin = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LbVe = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eClass = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        rscEmployee = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        rscExternalEmployees = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        rscOtherRessource = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AddrGroup = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Index = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Building = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CompanyGuid = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PersonGuid = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contract = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderProcess = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderProcessMaster = 27,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderCart = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderPosition = 29,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivityGroupEvent = 30,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivityEvent = 31,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Service = 33,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 34,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PM = 35,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PMAttribute = 36,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cart = 37,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CartProduct = 38,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        mailOrderProcess = 39,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        mailOrderMaster = 40,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LbDinById = 41,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LbVeById = 42,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eClassById = 43,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        mailPurchaseInvoice = 44,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Organization = 45,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transport = 46,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderProcessCode = 47,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OrderMasterCode = 48,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EventCode = 49,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BuildingCode = 50,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContractCode = 51,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServiceCode = 52,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PMCode = 53,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MailConfig = 54,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cost = 55,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AssetSN = 56,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProjectPath = 57,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MpPerson = 58,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MpHotel = 59,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mail = 60,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoadSpace = 61,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PurchaseInvoice = 62,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TypeTableId = 63,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TypeTableCode = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FacProduct = 65,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FacProductSN = 66,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NestedAttribute = 2147483647,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dataTypeT", Namespace="http://schemas.datacontract.org/2004/07/Belmeza.Utility")]
    public enum dataTypeT : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tString = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tInt = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tReal = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tDateTime = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tBool = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tList = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tTable = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        tObject = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        valid = 7,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="searchT", Namespace="http://schemas.datacontract.org/2004/07/Belmeza.Utility.Basics")]
    public enum searchT : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Project = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Product = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Event = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Address = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Building = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contract = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Service = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PM = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SQLdirect = 15001,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FotoExperienceUser = 15100,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="xmlListT", Namespace="http://schemas.datacontract.org/2004/07/Belmeza.Utility.Basics")]
    public enum xmlListT : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Product = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cart = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Project = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Event = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Person = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Address = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Service = 84,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProcessManual = 90,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 135,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Building = 143,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contract = 152,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Order = 300,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MpPerson = 173,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SQLdirect = 15001,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lease = 15002,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FotoExperience = -15103,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseUpdate = -15104,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ResourceDownload = -15105,
    }
}
