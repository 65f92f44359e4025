/*
 * Checks two cases that need no server: a non-array argument to Generic, and Dispose on a client
 * never given a server.
 */
using System.Runtime.InteropServices;
using KNmIcsprBD;
using Xunit;

namespace KNmIcsprBD.Tests
{
    /// <summary>What KNmIcspr does before any server is reached.</summary>
    public class SinServidorTests
    {
        [Fact]
        public void Generic_ConValorQueNoEsArreglo_LanzaCOMExceptionConElTipo()
        {
            object salida;
            // The message must start with the cast exception's type name.
            COMException ex = Assert.Throws<COMException>(() => new KNmIcspr().Generic(5, out salida));
            Assert.StartsWith(typeof(System.InvalidCastException).FullName, ex.Message);
        }

        [Fact]
        public void Dispose_AntesDeSet_Appserver_NoHaceNada()
        {
            new KNmIcspr().Dispose();
        }
    }
}
