/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KnmRcaun implements.
 * Set_Appserver has to be called first, because every other member sends its call over the channel
 * that Set_Appserver opens.
 */
using System;
using System.Runtime.InteropServices;
namespace KnmRcaunBD
{
    #region KnmRcaunBD

    [ComVisible(true)]
    [GuidAttribute("9E6ACEE1-3C8A-4175-831D-BF9A609B8941")]
    public interface IKnmRcaun
    {
        void Set_Appserver(string valueA, String valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);

    }
    #endregion

}
