/*
 * Declares the COM-visible contract, with a fixed interface GUID, for the connection calls a COM
 * client can make beyond the data-provider ones. Most pass data as untyped objects, which the
 * implementing class casts to object arrays before forwarding.
 */
namespace KPnConpgBD
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("BEAC6BA5-6E71-46C3-B869-E682C30DCC4C")]
    public interface IKPnConpg
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError);
        Int32 Generic(object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
