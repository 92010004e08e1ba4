// The COM host's part: creates KNmPcerd, connects, logs in and makes a few calls, as a DataSnap client would.
// mono KNmPcerdClient.exe <server> <port> <user> <password>
using System;
using KNmPcerdBD;

namespace KNmPcerdClient
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmPcerd kactus = new KNmPcerd();
            // The same object serves as the Midas.IAppServer for the AS_ calls below.
            Midas.IAppServer appServer = kactus;
            // Set_Appserver must come before ProgramLogin; args holds server, port, user and
            // password, in that order.
            kactus.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            // dataOut is cast to object[]; with the stub server it holds just the user name after
            // a successful login.
            Console.WriteLine("ProgramLogin: {0} '{1}' {2}", login, error, string.Join(",", (object[])dataOut));
            if (login == 0)
            {
                int errorCount, recsOut;
                object ownerData = null, param = DBNull.Value;
                // Each call appends one record, and the stub server creates the Empleados provider
                // on first use.
                appServer.AS_ApplyUpdates("Empleados", "1;Ana", 0, out errorCount, ref ownerData);
                appServer.AS_ApplyUpdates("Empleados", "2;Luis", 0, out errorCount, ref ownerData);
                Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
                // Count -1 asks for every record.
                Console.WriteLine("AS_GetRecords: " + appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref param, ref ownerData));
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
                // No AsignaEmpresa call comes before this, so the company slot in the stub's
                // answer is empty.
                kactus.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(",", (object[])dataOut));
            }
            kactus.Dispose();
        }
    }
}
