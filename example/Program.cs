/*
 * A command-line client that points KNmPcals at SERVER and SERVICE and logs in as USER. Only when
 * the login returns 0 does it print the server date, select COMPANY, run STATEMENT and print the
 * provider names.
 */
using System;
using KNmPcalsBD;

namespace Example
{
    /// <summary>
    /// Does the MIDAS client's part: SERVER SERVICE USER COMPANY STATEMENT.
    /// </summary>
    public static class Program
    {
        static string Show(object data)
        {
            object[] items = data as object[];
            // An array such as { "ana", "EMP01" } prints as "{ ana, EMP01 }". Anything else, null
            // included, goes through Convert.ToString, so null prints as an empty string.
            return items == null ? Convert.ToString(data) : "{ " + string.Join(", ", items) + " }";
        }

        static void Main(string[] args)
        {
            KNmPcals app = new KNmPcals();
            app.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            int result = app.ProgramLogin(new object[] { args[2] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(data) + " " + error);
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());
                app.AsignaEmpresa(new object[] { args[3] });
                result = app.EjecutarSQL(new object[] { args[4] }, out data, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + Show(data) + " " + error);
                Console.WriteLine("AS_GetProviderNames: " + app.AS_GetProviderNames());
            }
            app.Dispose();
        }
    }
}
