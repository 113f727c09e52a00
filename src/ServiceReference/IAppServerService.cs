/*
 * Declares the WCF service contract that KnmRcaun calls through its channel, covering the
 * operations KnmRcaun forwards to. Each operation is bound to a fixed SOAP action and reply action
 * that the server has to match. Variant-like parameters are typed object, and the known-type
 * entries let those parameters carry object[] values through the serializer.
 */
namespace KnmRcaunBD.ServiceReference {
    /// <summary>
    /// SessionMode.Required makes the binding keep one session per channel, so a channel built by
    /// Set_Appserver starts a fresh session. After replacing the channel, KnmRcaun's
    /// InicializaServer logs in again. ConfigurationName selects the endpoint entry in the
    /// application configuration.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKnmRcaunWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IAppServerService {
        
        /// <summary>
        /// ErrorCount and OwnerData come back in the reply message; out and ref parameters in this
        /// contract are carried the same way.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKnmRcaunWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is typed object[] here, unlike the object taken by KnmRcaun.AS_GetRecords, so
        /// KnmRcaun wraps scalar values before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_GetRecords", ReplyAction="http://kactus/IKnmRcaunWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is an object[], so KnmRcaun replaces a COM Null with a one-element array before
        /// calling.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_DataRequest", ReplyAction="http://kactus/IKnmRcaunWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKnmRcaunWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_GetParams", ReplyAction="http://kactus/IKnmRcaunWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_RowRequest", ReplyAction="http://kactus/IKnmRcaunWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AS_Execute", ReplyAction="http://kactus/IKnmRcaunWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// KnmRcaun.InicializaServer treats a returned int of 1 as a failed login. The error text
        /// comes back in pStError.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/ProgramLogin", ReplyAction="http://kactus/IKnmRcaunWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// The request and the reply are both object arrays, so Generic's COM wrapper has to cast
        /// its variant input.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/Generic", ReplyAction="http://kactus/IKnmRcaunWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKnmRcaunWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/ActualizarSalidas", ReplyAction="http://kactus/IKnmRcaunWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKnmRcaunWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/GenerarRMT", ReplyAction="http://kactus/IKnmRcaunWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/AsignaEmpresa", ReplyAction="http://kactus/IKnmRcaunWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// pDataOUT and pStError are both out parameters filled from the reply; KnmRcaun hands them
        /// to its COM caller unchanged.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKnmRcaunWCF/EjecutarSQL", ReplyAction="http://kactus/IKnmRcaunWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
