namespace Api.Client
{
    // Each enum keeps the values of its Domain twin in the twin's order, since the native client converts some of them by
    // number. A name the UI uses for a twin's member takes that member's value, or stands beside it as an alias; names the
    // twin lacks altogether (RoleType.Administrator, DepartmentAdmin) come after the twin's members.
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ComfortCompetency
    {
        Yes = 0,
        Failed = 1,
        NotRecorded = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ComfortScore
    {
        CompletelyFit = 0,
        SlightDiscomfort = 1,
        HasConcerns = 2,
        UnacceptableDiscomfort = 3,
        NotRecorded = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ComfortValidation
    {
        Yes = 0,
        No = 1,
        Incomplete = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ResultStatus
    {
        Passed = 0,
        Failed = 1,
        UserCancelled = 2,
        DeviceError = 3,
        Error = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum PersonStatus
    {
        NotTested = 0,
        UpToDate = 1,
        Overdue = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum RoleType
    {
        User = 0,
        Operator = 1,
        Admin = 2,
        Superuser = 3,
        Developer = 4,
        Administrator = 5,
        DepartmentAdmin = 6,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FieldType
    {
        Text = 0,
        Number = 1,
        DateTime = 2,
        Dropdown = 3,
        Checkbox = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ImportResult
    {
        Success = 0,
        DuplicatePerson = 1,
        ProtocolNotFound = 2,
        DeviceNotFound = 3,
        RespiratorNotFound = 4,
        ParsingError = 5,
        DatabaseError = 6,
        PersonNotFound = 7,
        EmptyData = 8,
        DuplicateTest = 9,
        RecordCreated = 10,
        RecordUpdated = 11,
        ValidationError = 12,
        Ok = Success,
        PeopleAlreadyExist = DuplicatePerson,
        UnknownProtocol = ProtocolNotFound,
        UnknownDevice = DeviceNotFound,
        UnknownRespirator = RespiratorNotFound,
        InvalidFile = ParsingError,
        SqlError = DatabaseError,
        UnknownPerson = PersonNotFound,
        NoData = EmptyData,
        MissingFitTests = EmptyData,
        Confirmed = RecordUpdated,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ProtocolAlgorithm
    {
        Normal = 0,
        TwoAmbientSamples = 1,
        UseExerciseAmbients = Normal,
        Type1 = Normal,
        UseTwoAmbientExercises = TwoAmbientSamples,
        FullSample = TwoAmbientSamples,
        Individual = TwoAmbientSamples,
        Type2 = TwoAmbientSamples,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum IntegrationType
    {
        CorityRespiratorManager = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    [System.Flags]
    public enum ReminderCommunicationMethods
    {
        None = 0,
        Email = 1,
        SMS = 2,
        Sms = SMS,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    [System.Flags]
    public enum ReminderSchedule
    {
        None = 0,
        DaysNum30 = 1,
        DaysNum15 = 2,
        DaysNum7 = 4,
        DaysNum3 = 8,
        DaysNum1 = 16,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum CommunicationMethodType
    {
        Email = 0,
        Sms = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum CommunicationMethodStatus
    {
        NotYetValidated = 0,
        Validated = 1,
        EmailBounced = 2,
        EmailUnsubscribed = 3,
        EmailError = 4,
        SuccessdfulDelivery = 5,
        SmSError = 6,
        SMSUnsubscribed = 7,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum RenneRixModel
    {
        Limerick = 0,
        Scifit2 = 1,
    }
}
