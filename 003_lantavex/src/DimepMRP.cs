using System;
using Newtonsoft.Json.Linq;
using org.cesar.dmplight.watchComm.business;

namespace lantavex
{
    public partial class Dimep
    {
        /// <summary>
        /// Lê os registros da MRP a partir de currentNSR e acrescenta a offs os dos tipos pedidos
        /// (1 cabeçalho, 2 empresa, 3 marcação, 4 ajuste do relógio, 5 empregado): {nsr, datahora, pis ou cpf}.
        /// Devolve o próximo NSR a pedir; -1 sem instância do SDK, -2 em falha de comunicação.
        /// </summary>
        int getMRP(JArray offs, bool tipo1, bool tipo2, bool tipo3, bool tipo4, bool tipo5)
        {
            bool[] tipos = { tipo1, tipo2, tipo3, tipo4, tipo5 };
            int nsr = currentNSR < 1 ? 1 : currentNSR;
            if (!this.InstanciaWatchComm())
                return -1;
            verboseINFO("Consulta NSR: " + nsr.ToString());
            try
            {
                _watchComm.OpenConnection();
                PrintPointMRPRecord[] registros = _watchComm.InquiryMRPRecords(nsr);
                while (registros != null)
                {
                    foreach (PrintPointMRPRecord registro in registros)
                    {
                        nsr = registro.NSR + 1;
                        if (registro.Type < 1 || registro.Type > 5 || !tipos[registro.Type - 1])
                            continue;
                        JObject o = new JObject();
                        o.Add("nsr", registro.NSR);
                        o.Add("datahora", registro.DateTime.ToString("yyyy-MM-dd HH:mm:00"));
                        if (!string.IsNullOrEmpty(registro.Pis))
                            o.Add("pis", registro.Pis);
                        else if (!string.IsNullOrEmpty(registro.Cpf))
                            o.Add("cpf", registro.Cpf);
                        offs.Add(o);
                    }
                    registros = _watchComm.ConfirmationReceiptMRPRecords();
                }
            }
            catch (Exception exception)
            {
                this.verboseERROR(statusMsg + " " + exception.Message);
                return -2;
            }
            finally
            {
                if (this._watchComm != null)
                    this._watchComm.CloseConnection();
            }
            return nsr;
        }
    }
}
