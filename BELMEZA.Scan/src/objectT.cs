/*
 * Gives every kind of object, such as folders, projects, warehouse items, addresses, activities,
 * parameter sets and production entries, a single numeric code. It is a plain enum rather than a
 * flags type, so members are distinct codes and are not combined bitwise. Apart from the negative
 * Invalid and None, the codes run from 0 to 203, and otMask stands alone far above them.
 */
namespace BELMEZA.Scan
{
    public enum objectT
    {
        /// <summary>
        /// Invalid and None are the only negative members, so any negative value other than -1 and
        /// -2 is undefined.
        /// </summary>
        Invalid = -2,

        /// <summary>
        /// None has the same number as ItemTypeT.None, so a cast between the two enums turns one
        /// None into the other.
        /// </summary>
        None = -1,
        /// <summary>
        /// From ProjectFolder (0) up to whBlackBoxDetail (203) the codes are consecutive with no
        /// gaps and no duplicates, so each integer in that range names exactly one member.
        /// </summary>
        ProjectFolder = 0,
        /// <summary>
        /// Project shares the value 1 with ItemTypeT.Project, so (objectT)ItemTypeT.Project yields
        /// this member.
        /// </summary>
        Project = 1,
        WhProductFolder = 2,
        WhProduct = 3,
        Directory = 4,
        File = 5,
        AVAprojectFolder = 6,
        AVAproject = 7,

        sModuleFolder = 8,
        sModule = 9,
        sBookElem = 10,
        sQuantityFormula = 11,
        sPositionFormula = 12,

        AVAPbuOrdFolder = 13,
        AVAPbuOrdStand = 14,
        AVAPbuOrdFloor = 15,

        AVAPbuOrdConstruction = 16,
        AVAPbuOrdConstrFolder = 17,
        AVAPbuOrdConstrTemplate = 18,
        AVAPbuOrdConstrBookElem = 19,

        AVAPbuOrdRoom = 20,
        AVAPbuOrdRoomFolder = 21,
        AVAPbuOrdRoomTemplate = 22,
        AVAPbuOrdRoomBookElem = 23,

        AVAPbuOrdInfra = 24,
        AVAPbuOrdInfraFolder = 25,
        AVAPbuOrdInfraTemplate = 26,
        AVAPbuOrdInfraBookElem = 27,

        AVAPbuOrdPosFolder = 28,
        AVAPbuPos = 29,

        sBookElemFolder = 30,
        sPositionFormulaFolder = 31,

        calcRevision = 32,
        calcFloor = 33,
        calcEntity = 34,
        calcEntityFolder = 35,

        AVAPbuOrdInfraPosFolder = 36,
        AVAPbuOrdConstrPosFolder = 37,

        AVALvFolder = 38,
        AVALvLB = 39,
        AVALvVE = 40,
        AVALvTitel = 41,

        AddrFolder = 42,
        AddrCompany = 43,
        AddrPerson = 44,

        EventFolder = 45,
        Event = 46,
        Cart = 47,

        AVAPLvOrdFolder = 48,
        AVAPLvOrdStand = 49,
        AVAPLvOrdLB = 50,
        AVAPLvOrdLV = 51,
        AVAPLvOrdLos = 52,
        AVAPLvOrdTitel = 53,
        AVAPLvOrdUTitel = 54,
        AVAPLvOrdUTitel2 = 55,
        AVAPLvOrdUTitel3 = 56,
        AVAPLvOrdHauptauftrag = 57,
        AVAPLvOrdNachtragordner = 58,
        AVAPLvOrdNachtrag = 59,

        ProjectData = 60,

        sWhProduct = 61,

        ActivityFolder = 62,
        ActivityGroup = 63,
        ActivitySubFolder = 64,
        Activity = 65,
        ActivityMilestone = 66,

        ActivityEvent = 67,
        ActivityGroupEvent = 68,

        AddrCompanyContact = 69,
        FairInfoCountry = 70,
        FairInfoCity = 71,
        FairInfoFair = 72,

        parGroups = 73,
        parGroup = 74,
        parGroupFiles = 75,
        parGroupFile = 76,

        UstnSnapshot = 77,

        Organization = 78,
        opPosition = 79,
        mailConfig = 80,
        mailUstn = 81,
        lbDin = 82,
        lbVe = 83,
        contactType = 84,
        UstnSystemWall = 85,
        UstnSystemWalls = 86,
        attrOrder = 87,
        priceSplit = 88,
        priceSplitCategory = 89,
        dataGridExtension = 90,
        userGroup = 91,
        importWizard = 92,
        scWizard = 93,
        mailPurchaseInvoice = 94,
        attrLease = 95,
        travelCost = 96,
        ActivityEventContact = 97,
        ActivityGroupEventContact = 98,
        workTimeException = 99,
        /// <summary>
        /// WhTransport shares 100 with ItemTypeT.Transport; casting that ItemTypeT value to objectT
        /// lands here even though the names differ.
        /// </summary>
        WhTransport = 100,
        eClass = 101,
        AddrGroup = 102,
        OutlookHome = 103,
        OutlookFolders = 104,
        OutlookFolder = 105,
        User = 106,
        PMFolder = 107,
        PM = 108,
        attrPM = 109,
        csSectionFolder = 110,
        csSection = 111,
        opProcess = 112,
        opMaster = 113,
        opCart = 114,
        purchaseProcess = 115,
        /// <summary>
        /// purchaseMaster has the same number, 116, as ItemTypeT.PurchaseDocument, so a cast
        /// between the two enums maps them onto each other.
        /// </summary>
        purchaseMaster = 116,
        purchaseInvoice = 117,
        mailOrderProcess = 118,
        mailOrderMaster = 119,
        UserDefined = 120,

        Note = 121,

        attrProject = 122,
        attrCommon = 123,
        attrProduct = 124,
        attrEvent = 125,
        attrCompany = 126,
        attrActivity = 127,
        attrCell = 128,
        attrPerson = 129,
        attrUstn = 130,
        appointment = 131,
        attrSection = 132,
        BuildingFolder = 133,
        Building = 134,
        BuildingEstate = 135,
        BuildingEstateOwner = 136,
        BuildingEstateNeighbour = 137,
        attrBuilding = 138,
        WhPrice = 139,
        attrActivityEvent = 140,
        sSeedProject = 141,
        ContractFolder = 142,
        Contract = 143,
        attrContract = 144,
        ServiceFolder = 145,
        Service = 146,
        attrService = 147,
        ustnModel = 148,
        ustnSelectionSet = 149,

        parLevel = 150,
        parLevelOffset = 151,
        dwgenPart = 152,
        dwgenComplexPart = 153,
        excelOutputType = 154,
        connectionPointCategory = 155,
        connectionPoint = 156,
        parFolder = 157,
        parCollections = 158,
        parCollection = 159,
        parVariantFolder = 160,
        parVariant = 161,
        parModules = 162,
        parTrusses = 163,
        parModule = 164,

        ustnElement = 165,

        WhLease = 166,
        CartProduct = 167,
        Cost = 168,
        Inventory = 169,
        AssetSN = 170,
        attrAssetSN = 171,
        ustnCell = 172,
        ustnIndexModel = 173,
        WhTransportProduct = 174,
        ustnPlanRevision = 175,
        mergeLeaseWizard = 176,

        /// <summary>
        /// whLeasePackage (177) equals ItemTypeT.LeasePackage, so the int from either enum converts
        /// to the other unchanged.
        /// </summary>
        whLeasePackage = 177,
        whPackageProduct = 178,

        mpPerson = 179,
        mpHotel = 180,
        mpAssignRoom = 181,

        PurchaseReleasedCarts = 182,
        Mail = 183,

        SearchProfile = 184,
        SearchProfileGroup = 185,
        /// <summary>
        /// WhColli (186) carries the same number as ItemTypeT.Collo.
        /// </summary>
        WhColli = 186,
        LoadSpace = 187,
        attrTransport = 188,

        ProductionReleasedCarts = 189,

        facProduct = 190,

        whPackageProductSN = 191,

        sWhCreateProduct = 192,

        /// <summary>
        /// WorksheetLibrary 'Arbeitsschein' template
        /// </summary>
        sWhCartTemplate = 193,

        whAsset = 194,

        productionSettings = 195,

        /// <summary>
        /// Folder for a Paket
        /// </summary>
        facContainer = 196,

        /// <summary>
        /// facPackage is a specific Container (Paket, BOX) with the facContainer mechanism
        /// </summary>
        facPackage = 197,

        /// <summary>
        /// Bestandteil
        /// </summary>
        opComponent = 198,

        FacScrap = 199,

        PurchaseInvoiceType = 200,

        /// <summary>
        /// Profile of a ScannerL resp. SmartPhone
        /// </summary>
        ScannerProfile = 201,

        /// <summary>
        /// Store-Platz, angebunden am Lagerort / Standort (whStorePos abgelöst)
        /// </summary>
        WhStoreSite = 202,

        /// <summary>
        /// whBlackBoxDetail, at 203, is the highest ordinary code.
        /// </summary>
        whBlackBoxDetail = 203,

        /// <summary>
        /// otMask is 0xFFFF, the low 16 bits. ANDing a code with it leaves every member from 0 to
        /// 203 unchanged, turns None (-1) into 65535, the mask itself, and Invalid (-2) into 65534,
        /// which is no member. ItemTypeT.PickRequest (1000000) has no counterpart here and would
        /// reduce to 16960.
        /// </summary>
        otMask = 65535,
    }
}
