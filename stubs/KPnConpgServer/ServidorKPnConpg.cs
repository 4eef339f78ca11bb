// Stand-in for the Kactus application server, which can't be had here: it hosts the
// contract IKPnConpgWCF at net.tcp://localhost:PORT/KPnConpgWCF and answers each call
// with what it was sent, one session per client, and prints a line for each call.
namespace KPnConpgServer
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using KPnConpgBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKPnConpg : IKPnConpgWCF
    {
        private string usuario;

        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKPnConpg));
            host.AddServiceEndpoint(typeof(IKPnConpgWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KPnConpgWCF");
            host.Open();
            Console.WriteLine("KPnConpgServer escuchando en net.tcp://localhost:" + puerto + "/KPnConpgWCF");
            return host;
        }

        private static string Valor(object valor)
        {
            if (valor == null)
            {
                return "null";
            }
            System.Array arreglo = valor as System.Array;
            return arreglo == null ? Convert.ToString(valor) : string.Join(",", arreglo.Cast<object>());
        }

        private string Atender(string operacion, params object[] valores)
        {
            string linea = operacion + " " + usuario + " " + string.Join(" ", valores.Select(Valor));
            Console.WriteLine(linea);
            if (usuario == null)
            {
                throw new FaultException("Sesion no iniciada");
            }
            return linea;
        }

        private static object[] Textos(object[] valores)
        {
            return valores.Select(Valor).ToArray<object>();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + usuario + " " + Valor(pDataIN));
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Atender("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Atender("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Atender("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", (object)pDataIN);
            pDataOUT = Textos(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Textos(pArrPrograma);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", (object)pDataIN);
            pDataOUT = Textos(pDataIN);
            pStError = "";
            return 0;
        }
    }
}
