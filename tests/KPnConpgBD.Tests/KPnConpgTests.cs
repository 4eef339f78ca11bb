/*
 * Runs the KPnConpg client against ServidorKPnConpg hosted in the same process, which prints each
 * call and answers with what it was sent. xUnit builds a new instance for each test, so every test
 * gets its own free port, its own captured output and its own server, and Dispose aborts that
 * server. Results are compared with the line the server builds, and calls that return nothing are
 * found by searching lineas. TirarSesion drops the client's session, which the reconnect tests
 * rely on.
 */
namespace KPnConpgBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KPnConpgServer;
    using Xunit;

    public class KPnConpgTests : IDisposable
    {
        /// <summary>
        /// Text the client is expected to raise when a session drops a second time.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int puerto;
        private readonly System.IO.StringWriter lineas = new System.IO.StringWriter();
        private ServiceHost servidor;

        public KPnConpgTests()
        {
            // Port 0 lets the OS choose a free port, and the listener is stopped so the server can
            // bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // The server prints from WCF threads, so its output goes to a synchronized writer that
            // the tests read back.
            Console.SetOut(System.IO.TextWriter.Synchronized(lineas));
            servidor = ServidorKPnConpg.Iniciar(puerto);
        }

        public void Dispose()
        {
            servidor.Abort();
        }

        private KPnConpg Conectar(string usuario)
        {
            KPnConpg kpn = new KPnConpg();
            kpn.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            // The result is ignored, so Conectar("") yields a client whose login was rejected; the
            // server reads only the user, not the password.
            kpn.ProgramLogin(new object[] { usuario, "secreto" }, out datos, out error);
            return kpn;
        }

        private void TirarSesion()
        {
            // The restarted host starts new per-session instances with no user, so every call
            // except ProgramLogin fails with "Sesion no iniciada".
            servidor.Abort();
            servidor = ServidorKPnConpg.Iniciar(puerto);
        }

        [Fact]
        public void Set_Appserver_ConectaAlServidorYProgramLoginIngresa()
        {
            KPnConpg kpn = new KPnConpg();
            kpn.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            Assert.Equal(0, kpn.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_Rechazado_Responde1ConElTextoDelServidor()
        {
            KPnConpg kpn = new KPnConpg();
            kpn.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            Assert.Equal(1, kpn.ProgramLogin(new object[] { "", "secreto" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void LlamadasMidas_SeEnvianAlServidor()
        {
            KPnConpg kpn = Conectar("ana");
            int registros;
            int errores;
            object parametros = new object[] { "p1", "p2" };
            object ownerData = "od";

            // With no arguments the joined list is empty, which leaves a trailing space after the
            // user.
            Assert.Equal("AS_GetProviderNames ana ", kpn.AS_GetProviderNames());
            // Valor joins {"p1","p2"} with commas, RecsOut becomes the array length 2, and the
            // client is expected to return Params as "".
            Assert.Equal("AS_GetRecords ana dspEmpleados -1 0 select p1,p2 od",
                kpn.AS_GetRecords("dspEmpleados", -1, out registros, 0, "select", ref parametros, ref ownerData));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            Assert.Equal("AS_GetParams ana dspEmpleados od", kpn.AS_GetParams("dspEmpleados", ref ownerData));
            // The server returns null here, and the client is expected to give DBNull.Value.
            Assert.Equal(DBNull.Value, kpn.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2 }, 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("AS_RowRequest ana dspEmpleados fila 1 od", kpn.AS_RowRequest("dspEmpleados", "fila", 1, ref ownerData));
            Assert.Equal("AS_DataRequest ana dspEmpleados a,b", kpn.AS_DataRequest("dspEmpleados", new object[] { "a", "b" }));
            parametros = "x";
            kpn.AS_Execute("dspEmpleados", "borrar", ref parametros, ref ownerData);
            Assert.Contains("AS_Execute ana dspEmpleados borrar x od", lineas.ToString());
            Assert.Contains("AS_ApplyUpdates ana dspEmpleados 1,2 0 od", lineas.ToString());
        }

        [Fact]
        public void LlamadasKactus_SeEnvianAlServidor()
        {
            KPnConpg kpn = Conectar("ana");
            object salida;
            string error;

            // The result is the input length, 2, and Textos turns each item into text, so 1 comes
            // back as "1".
            Assert.Equal(2, kpn.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", "1" }, salida);
            // The value is the server's DateTime.Now, so only a one-minute window on either side
            // is checked.
            Assert.InRange(kpn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kpn.ActualizarSalidas("NOM001");
            kpn.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "par", "A", "ana", out salida);
            Assert.Equal(new object[] { "NOM001" }, salida);
            Assert.Equal(3, kpn.GenerarRMT(new object[] { "a", "b", "c" }));
            kpn.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, kpn.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, salida);
            Assert.Equal("", error);
            Assert.Contains("ActualizarSalidas ana NOM001", lineas.ToString());
            Assert.Contains("BuscarPathProgramaArreglo ana NOM001 par A ana", lineas.ToString());
            Assert.Contains("AsignaEmpresa ana E01", lineas.ToString());
        }

        [Fact]
        public void SesionCaida_AS_GetRecordsIngresaDeNuevoYResponde()
        {
            KPnConpg kpn = Conectar("ana");
            TirarSesion();
            int registros;
            object parametros = "p";
            object ownerData = "od";
            // "ana" in the line shows that the client logged in again on the new host before
            // repeating the call.
            Assert.Equal("AS_GetRecords ana dspEmpleados -1 0 select p od",
                kpn.AS_GetRecords("dspEmpleados", -1, out registros, 0, "select", ref parametros, ref ownerData));
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            KPnConpg kpn = new KPnConpg();
            kpn.Set_Appserver("localhost", puerto.ToString());
            // With no login the server throws FaultException("Sesion no iniciada"), which should
            // arrive as a COMException with the same message.
            COMException ex = Assert.Throws<COMException>(() => kpn.BuscarFechaServidor());
            Assert.Equal("Sesion no iniciada", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KPnConpg kpn = Conectar("ana");
            kpn.Dispose();
            COMException ex = Assert.Throws<COMException>(() => kpn.AS_GetProviderNames());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void SesionCaida_ReconectaONotificaInactividad()
        {
            object salida;
            string error;
            KPnConpg kpn = Conectar("ana");
            TirarSesion();
            // The first drop is recovered: the call runs under "ana" on the new host.
            Assert.Equal(0, kpn.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Contains("EjecutarSQL ana select 1", lineas.ToString());

            TirarSesion();
            // A second drop on the same client gives the inactivity text instead, and Dispose must
            // still not throw.
            COMException inactividad = Assert.Throws<COMException>(() => kpn.Generic(new object[] { "a" }, out salida));
            Assert.Contains(Inactividad, inactividad.Message);
            Assert.Null(Record.Exception(() => kpn.Dispose()));

            KPnConpg rechazado = Conectar("");
            TirarSesion();
            // Only ProgramLogin produces "Usuario requerido", so this shows the empty login was
            // sent again to the new host and its error was raised.
            COMException relogin = Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal("Usuario requerido", relogin.Message);
        }

        [Fact]
        public void ProgramLogin_SinServidor_Responde1ConElError()
        {
            KPnConpg kpn = Conectar("ana");
            // No server is listening now, and ProgramLogin should report that as 1 with a
            // non-empty error instead of throwing.
            servidor.Abort();
            object datos;
            string error;
            Assert.Equal(1, kpn.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void EntradasDBNullYNull_SeEnvianComoCadenaVacia()
        {
            KPnConpg kpn = Conectar("ana");
            int registros;
            object parametros = DBNull.Value;
            object ownerData = "od";
            object salida;

            // Null CommandText and DBNull Params both print as empty text, which leaves three
            // spaces between "0" and "od".
            Assert.Equal("AS_GetRecords ana dspEmpleados -1 0   od",
                kpn.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal("AS_DataRequest ana dspEmpleados ", kpn.AS_DataRequest("dspEmpleados", DBNull.Value));
            // DBNull reaches the server as one item, so the length is 1 and the output is {""}.
            Assert.Equal(1, kpn.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }
    }
}
