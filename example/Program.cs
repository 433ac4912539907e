/*
 * Runs one session against KNmSapun from the command line. It points the component at the host and
 * port in args[0] and args[1], then logs in with the user and password in args[2] and args[3], and
 * exits with code 1 if ProgramLogin returns 1. After a successful login it selects company "01",
 * reads the server date and runs a parameterized query. It then stores a three-byte packet under
 * the provider "Empleados", lists the providers and reads the packet back through the Midas
 * IAppServer members. Both interface references point to the same object, which is disposed on
 * either exit path.
 */
using System;
using KNmSapunBD;

namespace Example
{
    /// <summary>
    /// Plays the COM caller's part: Example.exe host port user password.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Formats any result for the console. A byte array becomes hyphen-separated hex pairs, so
        /// {1,2,3} gives "01-02-03". An object array becomes a bracketed, comma-separated list.
        /// DBNull becomes the word DBNull, and anything else goes through Convert.ToString, which
        /// gives "" for null.
        /// </summary>
        static string Show(object value)
        {
            if (value is byte[])
            {
                return BitConverter.ToString((byte[])value);
            }
            if (value is object[])
            {
                return "[" + string.Join(", ", (object[])value) + "]";
            }
            return value is DBNull ? "DBNull" : Convert.ToString(value);
        }

        static int Main(string[] args)
        {
            KNmSapun sapun = new KNmSapun();
            IKNmSapun session = sapun;
            Midas.IAppServer appServer = sapun;

            session.Set_Appserver(args[0], args[1]);
            object loginOut;
            string error;
            // The login data is a two-element array of user and password. A result of 1 marks a
            // refused login, and the reason comes back in error.
            int login = session.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(loginOut));
            if (login == 1)
            {
                Console.WriteLine("Login error: " + error);
                // Disposes the component on the early exit as well, so a failed run does not leave
                // it open.
                sapun.Dispose();
                return 1;
            }

            session.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            Console.WriteLine("BuscarFechaServidor: " + session.BuscarFechaServidor());
            object rows;
            // The query text marks its parameter with ?, and the parameter's value, 7, follows the
            // text in the same array.
            int sql = session.EjecutarSQL(new object[] { "SELECT NOM_EMPL FROM EMPLEADOS WHERE COD_EMPL = ?", 7 }, out rows, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Show(rows) + " " + error);

            int errorCount;
            object ownerData = null;
            object applied = appServer.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + Show(applied) + ", errors " + errorCount);
            Console.WriteLine("AS_GetProviderNames: " + Show(appServer.AS_GetProviderNames()));
            int recsOut;
            object parameters = DBNull.Value;
            // ownerData goes in by ref and is printed afterwards, because the call can replace it.
            object packet = appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(packet) + ", records " + recsOut + ", owner data " + Show(ownerData));

            sapun.Dispose();
            Console.WriteLine("Dispose: done");
            return 0;
        }
    }
}
