// Stand-in for the application server, which can't be had here. It answers every operation of
// IKNmSapunWCF from what the call received: a login per session, a company per session and data
// packets per provider name, kept in memory for the server's life.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmSapunBD.ServiceReference;

namespace AppServer
{
    // Mono's host sends a FaultException's own text to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmSapunWCFService : IKNmSapunWCF
    {
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();
        string user;
        object company;

        /// <summary>
        /// Hosts the stand-in at net.tcp://localhost:port/IKNmSapunWCF, with sessions.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmSapunWCFService));
            host.AddServiceEndpoint(typeof(IKNmSapunWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmSapunWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("AppServer listening on port " + port + " until standard input ends");
            Console.In.ReadToEnd();
            host.Close();
        }

        void RequireLogin()
        {
            if (user == null)
            {
                throw new FaultException("This session has not logged in");
            }
        }

        object Provider(string ProviderName)
        {
            RequireLogin();
            lock (providers)
            {
                object packet;
                if (!providers.TryGetValue(ProviderName, out packet))
                {
                    throw new FaultException("Unknown provider " + ProviderName);
                }
                return packet;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (login == "")
            {
                pDataOUT = null;
                pStError = "Login failed: no user given";
                return 1;
            }
            user = login;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (providers)
            {
                providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object packet = Provider(ProviderName);
            RecsOut = Params == null ? 0 : Params.Length;
            OwnerData = CommandText;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider(ProviderName);
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0];
            Console.WriteLine("AsignaEmpresa: " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }
    }
}
