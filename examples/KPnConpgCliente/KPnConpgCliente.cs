// The COM client's part, as a Delphi MIDAS program does it:
// KPnConpgCliente HOST PORT USER PASSWORD PROVIDER COMMAND
namespace KPnConpgCliente
{
    using System;
    using KPnConpgBD;

    public static class KPnConpgCliente
    {
        public static int Main(string[] args)
        {
            using (KPnConpg conexion = new KPnConpg())
            {
                // Host and port come from the first two arguments, as text.
                conexion.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                // The user and password are sent. A result of 1 means the login was refused, with
                // the reason in error, and the program exits with 1.
                int login = conexion.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login == 1)
                {
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + conexion.BuscarFechaServidor());

                int registros;
                object parametros = DBNull.Value;
                object ownerData = null;
                // The provider is the fifth argument and the command the sixth; Params goes as
                // DBNull.Value and OwnerData as null.
                Console.WriteLine("AS_GetRecords: " + conexion.AS_GetRecords(args[4], -1, out registros, 0, args[5], ref parametros, ref ownerData));

                object resultado;
                // The same command text is sent again through EjecutarSQL, and its output is
                // printed as a comma-joined list.
                conexion.EjecutarSQL(new object[] { args[5] }, out resultado, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(",", (object[])resultado) + " " + error);
            }
            return 0;
        }
    }
}
