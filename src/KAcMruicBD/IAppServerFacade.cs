/*
 * COM-visible interface for the operations KAcMruic offers besides IAppServer. Set_Appserver picks
 * the server and port, ProgramLogin logs in, and the rest pass object arrays to the service and
 * return its results.
 */
using System;
using System.Runtime.InteropServices;

namespace KAcMruicBD {
    [Guid("51A29B28-2176-491B-AFE0-F7337B682B49")]
    [ComVisible(true)]
    public interface IAppServerFacade {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
