// Stand-in for the application server behind IKNmIcsprWCF, which can't be had here. Each answer
// is computed from the request; it keeps deltas in memory and runs no SQL.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmIcsprBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmIcsprWCF
    {
        /// <summary>The calls that reached the server, in order, for a test to read.</summary>
        public static readonly List<string> Llamadas = new List<string>();
        /// <summary>The deltas of AS_ApplyUpdates by provider name, shared by all sessions.</summary>
        private static readonly Dictionary<string, object> Deltas = new Dictionary<string, object>();
        private string usuario;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKNmIcsprWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKNmIcsprWCF");
            host.Open();
            return host;
        }

        private static void Registrar(string llamada)
        {
            lock (Llamadas)
            {
                Llamadas.Add(llamada);
            }
            Console.WriteLine(llamada);
        }

        private static string Texto(object[] datos, int indice)
        {
            return datos != null && datos.Length > indice && datos[indice] != null ? datos[indice].ToString() : "";
        }

        private void VerificarLogin()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = Texto(pDataIN, 0);
            pDataOUT = new object[0];
            if (usuarioIN == "" || Texto(pDataIN, 1) == "")
            {
                pStError = usuarioIN == "" ? "Falta el usuario" : "Falta la clave";
                return 1;
            }
            usuario = usuarioIN;
            Registrar("ProgramLogin " + usuario);
            pStError = "";
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarLogin();
            pDataOUT = pDataIN;
            if (Texto(pDataIN, 0) == "")
            {
                pStError = "No hay sentencia SQL";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarLogin();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarLogin();
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarLogin();
            Registrar("AsignaEmpresa " + Texto(pDataIN, 0));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarLogin();
            lock (Deltas)
            {
                Deltas[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarLogin();
            Registrar("AS_GetRecords " + ProviderName + " " + (CommandText ?? "null") + " " + Texto(Params, 0));
            RecsOut = Params.Length;
            lock (Deltas)
            {
                object delta;
                return Deltas.TryGetValue(ProviderName, out delta) ? delta : null;
            }
        }

        public object AS_GetProviderNames()
        {
            VerificarLogin();
            lock (Deltas)
            {
                return string.Join(",", Deltas.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarLogin();
            return OwnerData;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarLogin();
            return Data[0];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificarLogin();
            Registrar("AS_Execute " + ProviderName + " " + CommandText);
            OwnerData = CommandText;
        }
    }
}
