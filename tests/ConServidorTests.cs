using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmIcsprBD.Tests
{
    /// <summary>
    /// Each job through KNmIcspr, set up as the COM program does it, against the stand-in server
    /// hosted in this process on a free loopback port.
    /// </summary>
    public class ConServidorTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmIcspr cliente = new KNmIcspr();

        public ConServidorTests()
        {
            // Binding to port 0 lets the system pick a free loopback port, and the listener is
            // stopped right away so the server can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto);
            cliente.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            cliente.Dispose();
            host.Close();
        }

        private void Ingresar()
        {
            object salida;
            string error;
            // Every other server method throws a fault until the session has logged in, so the
            // tests that call them start here.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "secreta" }, out salida, out error));
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYClave_RechazaClaveVacia()
        {
            object salida;
            string error;
            // The server checks the password only for being empty, so any non-empty text logs in.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Falta la clave", error);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "secreta" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);

            // A login that fails on the way (on Mono a dropped session raises TimeoutException)
            // is reported as 1, not as a successful login.
            host.Close();
            // Reopening on the same port leaves the client holding a channel to the closed
            // session.
            host = Servidor.Abrir(puerto);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "secreta" }, out salida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Generic_DevuelveElArreglo_YEnviaDBNullComoVacio()
        {
            Ingresar();
            object salida;
            Assert.Equal(2, cliente.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, (object[])salida);
            // The assertion requires the client to send DBNull as a one-element array holding an
            // empty string, which the server echoes back.
            cliente.Generic(DBNull.Value, out salida);
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            Ingresar();
            // The server runs in this process, so its clock is this one, and a minute either way
            // covers the call.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            Ingresar();
            cliente.ActualizarSalidas("NM001");
            cliente.AsignaEmpresa(new object[] { "EMP1" });
            // Contains is used because Llamadas keeps the calls of every test in this process.
            Assert.Contains("ActualizarSalidas NM001", Servidor.Llamadas);
            Assert.Contains("AsignaEmpresa EMP1", Servidor.Llamadas);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Ingresar();
            object salida;
            cliente.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "A", "ana", out salida);
            Assert.Equal(new object[] { "NM001.exe -p", "NM002.exe -p" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaCuentaDelServidor()
        {
            Ingresar();
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSalida_OElErrorConSentenciaVacia()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("No hay sentencia SQL", error);
        }

        [Fact]
        public void IAppServer_LlegaAlServidor_YConvierteLosValoresCOM()
        {
            Ingresar();
            Midas.IAppServer servidor = cliente;
            byte[] delta = { 1, 2, 3 };
            object owner = null;
            int cuenta;
            // The server returns null and stores the delta under the provider name, and the client
            // must hand that null back as DBNull.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Empleados", delta, 0, out cuenta, ref owner));
            Assert.Contains("Empleados", ((string)servidor.AS_GetProviderNames()).Split(','));

            object parametros = DBNull.Value;
            // The byte array stored for Empleados comes back. The logged line ends in two spaces,
            // so the null CommandText reaches the server as empty text, not as null, and the
            // DBNull parameters come back as an empty string.
            Assert.Equal(delta, servidor.AS_GetRecords("Empleados", -1, out cuenta, 0, null, ref parametros, ref owner));
            Assert.Contains("AS_GetRecords Empleados  ", Servidor.Llamadas);
            Assert.Equal("", parametros);
            // The server returns the first element of Data, so DBNull must arrive as an array
            // whose first item is empty text.
            Assert.Equal("", servidor.AS_DataRequest("Empleados", DBNull.Value));

            owner = "dueno";
            Assert.Equal("dueno", servidor.AS_GetParams("Empleados", ref owner));
            Assert.Equal("fila", servidor.AS_RowRequest("Empleados", "fila", 0, ref owner));
            object sinParametros = null;
            // The server writes CommandText into OwnerData, so owner comes back as DELETE through
            // the ref argument.
            servidor.AS_Execute("Empleados", "DELETE", ref sinParametros, ref owner);
            Assert.Equal("DELETE", owner);
            Assert.Contains("AS_Execute Empleados DELETE", Servidor.Llamadas);
        }

        [Fact]
        public void TrasPerderLaConexion_RehaceElCanalYRepiteElLogin_SinReenviarEscrituras()
        {
            Ingresar();
            // Logins are counted before the drop because Llamadas already holds those of earlier
            // tests.
            int logins = Servidor.Llamadas.Count(llamada => llamada == "ProgramLogin ana");
            host.Close();
            host = Servidor.Abrir(puerto);

            // On Mono the first call after the drop raises TimeoutException: a statement that may
            // have run already is not sent again, but the channel and the login are rebuilt.
            object salida;
            string error;
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "UPDATE t" }, out salida, out error));
            // Exactly one more login as ana shows the client logged in again by itself after the
            // failed call.
            Assert.Equal(logins + 1, Servidor.Llamadas.Count(llamada => llamada == "ProgramLogin ana"));
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));

            host.Close();
            host = Servidor.Abrir(puerto);
            Midas.IAppServer servidor = cliente;
            object owner = null;
            int cuenta;
            Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("Nomina", new byte[] { 1 }, 0, out cuenta, ref owner));
            // Nomina is absent from the provider names, so the failed update was not sent again on
            // the rebuilt channel.
            Assert.DoesNotContain("Nomina", ((string)servidor.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void LlamadaSinProgramLogin_LanzaCOMExceptionConElTextoDelServidor()
        {
            object salida;
            // No login was made on this session, so the server's fault text must come through in
            // the COMException message.
            COMException ex = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out salida));
            Assert.Contains("llame primero a ProgramLogin", ex.Message);
        }
    }
}
