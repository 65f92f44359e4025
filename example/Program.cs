// Does the COM program's part, with no COM: creates KNmIcspr, sets the server, logs in, reads the
// server's date and runs one SQL statement.
// mono Example.exe <host> <port> <user> <password> <sql>
using System;
using KNmIcsprBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmIcspr cliente = new KNmIcspr();
            cliente.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            int resultado = cliente.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
                resultado = cliente.EjecutarSQL(new object[] { args[4] }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " [" + string.Join(", ", (object[])salida) + "] " + error);
            }
            cliente.Dispose();
        }
    }
}
