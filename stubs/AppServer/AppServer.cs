// Stand-in for the Kactus application server, which can't be had here: it serves the IKNmNovteWCF
// contract (IBridgeService) over net.tcp, one service instance per session, keeping providers' data
// in memory and answering each call from what it is given. Each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class StandInService : IBridgeService
    {
        private static readonly Dictionary<string, object> Providers = new Dictionary<string, object>();
        private bool loggedIn;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(StandInService));
            host.AddServiceEndpoint(typeof(IBridgeService), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + port + "/KNmNovteWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Stand-in application server at net.tcp://localhost:" + args[0] + "/KNmNovteWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (!loggedIn)
                throw new FaultException("Sesion sin ingreso: " + operation);
        }

        private static string Show(object value)
        {
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            if (value is object[])
                return "[" + string.Join(", ", ((object[])value).Select(Show)) + "]";
            return value == null ? "null" : value.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + pDataIN[0] + ")");
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario o clave no validos";
                return 1;
            }
            loggedIn = true;
            pDataOUT = new object[] { pDataIN[0], DateTime.Now };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Providers)
                Providers[ProviderName] = Delta;
            ErrorCount = 0;
            OwnerData = ProviderName;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor sin datos: " + ProviderName);
                RecsOut = 1;
                return Providers[ProviderName];
            }
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Providers)
                return string.Join(",", Providers.Keys.OrderBy(name => name));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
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
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int ValidarNivelEndeudamiento(object[] pInParametros, out object[] pOutParametros)
        {
            Call("ValidarNivelEndeudamiento", pInParametros);
            pOutParametros = pInParametros;
            return pInParametros.Length;
        }
    }
}
