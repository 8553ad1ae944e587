// Stand-in for the Kactus payroll application server (KNmPhoprWCF), which is not part of this project.
// It hosts IAppServerContract over net.tcp, one instance a session, and answers each operation from its own input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPhoprBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPhoprWCF : IAppServerContract
    {
        public static readonly List<string> Log = new List<string>();

        private string user;
        private readonly List<string> providers = new List<string>();

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("KNmPhoprWCF listening at " + args[0] + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string address, string service)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPhoprWCF), new Uri(address));
            host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.Transport), service);
            host.Open();
            return host;
        }

        private void Call(string operation, params object[] args)
        {
            string line = user + " " + operation + " " + string.Join(" ", args.Select(a => a is object[] items ? "[" + string.Join(",", items) + "]" : Convert.ToString(a)));
            Console.WriteLine(line);
            lock (Log) Log.Add(line);
            if (user == null && operation != "ProgramLogin")
            {
                throw new FaultException(operation + ": la sesión no ha ingresado con ProgramLogin");
            }
        }

        private void Provider(string operation, string providerName, params object[] args)
        {
            Call(operation, new object[] { providerName }.Concat(args).ToArray());
            if (!providers.Contains(providerName)) providers.Add(providerName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no válido";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = pDataIN;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText + " (" + string.Join(",", Params) + ")";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return Delta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider("AS_DataRequest", ProviderName, (object)Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params);
        }
    }
}
