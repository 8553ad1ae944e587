/*
 * Declares the WCF contract behind the COM wrapper, with one operation per wrapper call. Each
 * operation maps to a SOAP action built from the service namespace, the contract name IKNmPhoprWCF
 * and the operation name, and its reply action ends in Response. The contract requires a session,
 * so every channel carries its own session, and the wrapper repeats ProgramLogin whenever it
 * builds a new channel. The object[] known type lets parameters declared as object carry variant
 * arrays over the wire.
 */
namespace KNmPhoprBD.ServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPhoprWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public partial interface IAppServerContract {
        
        /// <summary>
        /// Action and ReplyAction must match the service's names exactly. They use IKNmPhoprWCF,
        /// not this interface's name, so renaming the interface does not change them.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPhoprWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is object[] here, unlike the wrapper's object parameter. For that reason the
        /// wrapper turns scalars and DBNull into an array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPhoprWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data must already be an array; the wrapper casts or builds {""} before this call.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPhoprWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Unlike most operations, this one declares no object[] known type.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPhoprWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPhoprWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPhoprWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AS_Execute", ReplyAction="http://kactus/IKNmPhoprWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns the login status code. When the wrapper replays a login it treats 1 as failure
        /// and uses pStError as the exception text.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPhoprWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Both directions carry object arrays. The wrapper maps a DBNull input to {""}.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/Generic", ReplyAction="http://kactus/IKNmPhoprWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Both this operation and ActualizarSalidas use only simple types and declare no known
        /// type.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPhoprWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPhoprWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The path results come back in pDataOUT, and the wrapper passes them to COM as a plain
        /// object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPhoprWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// Takes an object array and returns an integer result code.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPhoprWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPhoprWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Returns a result code, with rows in pDataOUT and error text in pStError. This is one of
        /// the operations the wrapper repeats once after a reconnect.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPhoprWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPhoprWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
