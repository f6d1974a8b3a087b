/*
 * Logs in to the given application server, prints its date, runs one SQL statement through
 * EjecutarSQL and prints the code, output values and error text.
 */
using System;
using KAcMruicBD;

namespace Example {
    public static class Program {
        // Argumentos: servidor puerto usuario clave sentencia
        public static int Main(string[] args) {
            var cliente = new KAcMruic();
            cliente.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            // Code 1 means a failed login: the error is printed and the program exits with 1.
            if (cliente.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) == 1) {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + cliente.BuscarFechaServidor());
            var resultado = cliente.EjecutarSQL(new object[] { args[4] }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])salida) + " " + error);
            cliente.Dispose();
            return 0;
        }
    }
}
