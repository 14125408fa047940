/*
 * COM-visible contract that COM clients call: Set_Appserver has to run before the other members,
 * which the implementing class forwards to a WCF service, and array arguments cross COM as plain
 * object values so variant arrays can be passed.
 */
using System;
using System.Runtime.InteropServices;

namespace KSlParanBD
{
    [ComVisible(true)]
    [Guid("02F71D61-55D6-4834-9E35-ADF395B074D6")]
    public interface IKSlParan
    {
        void Set_Appserver(String host, String port);
        int ProgramLogin(object p_data_in,out object p_data_out,out string p_txtError);
        int Generic(object pDataIN,out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams, string pStTipUsua,string pStCodUsua,out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
    }
}
