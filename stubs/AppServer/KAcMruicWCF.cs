// Stand-in for the Kactus application server's service: each answer comes from the call's own input,
// and each call received is printed and kept in Llamadas, so a caller can see that void calls arrived.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KAcMruicBD.ServiceReference;

namespace AppServer {
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcMruicWCF : IKAcMruicWCF {
        public static readonly List<string> Llamadas = new List<string>();
        private readonly List<string> proveedores = new List<string>();
        private bool sesionIniciada;

        private static string Texto(object valor) {
            if (valor == null) {
                return "null";
            }
            var lista = valor as IEnumerable;
            return valor is string || lista == null ? Convert.ToString(valor) : "[" + string.Join(", ", lista.Cast<object>().Select(Texto)) + "]";
        }

        private void Registrar(string operacion, params object[] argumentos) {
            var llamada = operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")";
            Console.WriteLine(llamada);
            lock (Llamadas) {
                Llamadas.Add(llamada);
            }
            if (!sesionIniciada && operacion != "ProgramLogin") {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private void Proveedor(string ProviderName) {
            if (!proveedores.Contains(ProviderName)) {
                proveedores.Add(ProviderName);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Count;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Registrar("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return ProviderName + "|" + string.Join(",", Data);
        }

        public object AS_GetProviderNames() {
            Registrar("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            Params = ProviderName + "|" + CommandText + "|" + Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Registrar("ProgramLogin", (object)pDataIN);
            if (Convert.ToString(pDataIN?.FirstOrDefault()) == "") {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            sesionIniciada = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Registrar("EjecutarSQL", (object)pDataIN);
            if (Convert.ToString(pDataIN?.FirstOrDefault()) == "") {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
