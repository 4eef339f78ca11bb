namespace KPnConpgBD.ServiceReference
{
    using System;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "ServiceReference.IKPnConpgWCF", Namespace = "http://kactus", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKPnConpgWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKPnConpgWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_GetRecords", ReplyAction="http://kactus/IKPnConpgWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_DataRequest", ReplyAction="http://kactus/IKPnConpgWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKPnConpgWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_GetParams", ReplyAction="http://kactus/IKPnConpgWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_RowRequest", ReplyAction="http://kactus/IKPnConpgWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AS_Execute", ReplyAction="http://kactus/IKPnConpgWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/ProgramLogin", ReplyAction="http://kactus/IKPnConpgWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/Generic", ReplyAction="http://kactus/IKPnConpgWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKPnConpgWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/ActualizarSalidas", ReplyAction="http://kactus/IKPnConpgWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKPnConpgWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/GenerarRMT", ReplyAction="http://kactus/IKPnConpgWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnConpgWCF/AsignaEmpresa", ReplyAction="http://kactus/IKPnConpgWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKPnConpgWCF/EjecutarSQL", ReplyAction = "http://kactus/IKPnConpgWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        Int32 EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
