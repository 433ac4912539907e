/*
 * Declares the COM-visible contract that COM clients use to reach the remote server. Set_Appserver
 * chooses the server and ProgramLogin logs in, and the other methods carry generic requests, SQL
 * and lookups. Arguments are typed object so that COM variants can pass through.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmSapunBD
{
    [Guid("2A26E742-CF6B-4498-8CEB-652EA1BEEC88")]
    [ComVisible(true)]
    public interface IKNmSapun
    {


        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime  BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out Object pDataOUT,out string pStError);
    }
}
