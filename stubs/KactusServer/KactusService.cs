// Stand-in for the Kactus application server (the IKNmPcerdWCF service), which can't be had here.
// Keeps everything in memory; written from the calls that KNmPcerdBD makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPcerdBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmPcerdWCF
    {
        class Provider
        {
            public List<object> Records = new List<object>();
            public object Params;
        }

        static readonly Dictionary<string, Provider> Providers = new Dictionary<string, Provider>();

        string user;
        string company;

        static Provider Find(string name, bool create)
        {
            Provider provider;
            if (!Providers.TryGetValue(name, out provider))
            {
                if (!create)
                    throw new FaultException("No existe el proveedor " + name);
                Providers[name] = provider = new Provider();
            }
            return provider;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            user = (string)pDataIN[0];
            pStError = "";
            pDataOUT = new object[] { user };
            Console.WriteLine("ProgramLogin " + user);
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = pDataIN[0] as string;
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(sql))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { user, company, sql };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + user + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Providers)
                Find(ProviderName, true).Records.Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
                Find(ProviderName, true).Params = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider provider;
            lock (Providers)
                return Providers.TryGetValue(ProviderName, out provider) ? provider.Params : null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object> records;
            lock (Providers)
                records = Find(ProviderName, false).Records.Take(Count == -1 ? int.MaxValue : Count).ToList();
            RecsOut = records.Count;
            return string.Join("\n", records);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Providers)
                return Find(ProviderName, false).Records[Convert.ToInt32(Row)];
        }

        public object AS_GetProviderNames()
        {
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }
    }
}
