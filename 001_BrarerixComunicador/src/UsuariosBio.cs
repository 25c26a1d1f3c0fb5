/*
 * Keeps the biometric reader's user list together with device-wide counters and settings. Users
 * are added in two ways: with a copy of their template bytes, always appended, or with admin and
 * security levels, merged by user ID. Callers reach entries by list index through the indexer,
 * using the index that each add returns or that IndexOf finds. CopyTo rebuilds another instance
 * from this one, overwriting its counters and replacing its list.
 */
using System.Collections.Generic;
using Brarerix.Net.Protocolo;
using Brarerix.Util;

namespace Brarerix.Comunicador
{
    internal class UsuarioBio
    {
        private int userID;
        private byte securityLevel;
        private byte adminLevel;
        private byte[] templatesData;
        private int numOfTemplates;

        /// <summary>
        /// Each user starts with its own zeroed 51-byte buffer. The setter can replace it with an
        /// array of any length.
        /// </summary>
        private byte[] registroUsuario = new byte[51];

        public int UserID
        {
            set { this.userID = value; }
            get { return userID; }
        }

        public int NumOfTemplates
        {
            get { return numOfTemplates; }
            set { numOfTemplates = value; }
        }

        public byte[] TemplatesData
        {
            get { return templatesData; }
            set { templatesData = value; }
        }

        public byte[] RegistroUsuario
        {
            get { return registroUsuario; }
            set { registroUsuario = value; }
        }



        public byte AdminLevel
        {
            get { return adminLevel; }
            set { adminLevel = value; }
        }

        public byte SecurityLevel
        {
            get { return securityLevel; }
            set { securityLevel = value; }
        }
    }

    internal class UsuariosBio
    {
        List<UsuarioBio> usuario;

        int quantidadeDigitaisDisponiveis;
        int firmware;
        int buildNumber;
        int serial;
        int enrollMode;
        int responseDelay;
        int tipoTemplate;
        int tamanhoTemplate;
        int quantidadeTemplateUsr;
        int quantidadeTemplatesCadastardas;
        int totalDigitais;



        public UsuariosBio()
        {
            usuario = new List<UsuarioBio>();
        }

        /// <summary>
        /// Sums the byte lengths of every non-null TemplatesData and divides by TamanhoTemplate
        /// using integer division. For example, 768 and 384 bytes with a template size of 384 gives
        /// 1152 / 384 = 3. TamanhoTemplate must be non-zero whenever any user has template data.
        /// With no data the getter returns 0 without dividing.
        /// </summary>
        public int QuantidadeTemplatesListaUsr
        {
            get
            {
                int size = 0;
                for (int i = 0; i < usuario.Count; i++)
                    if (usuario[i].TemplatesData != null)
                        size += usuario[i].TemplatesData.Length;
                if (size > 0)
                    return size / tamanhoTemplate;
                else
                    return 0;
            }
        }

        public int QuantidadeDigitaisDisponiveis
        {
            get { return quantidadeDigitaisDisponiveis; }
            set { quantidadeDigitaisDisponiveis = value; }
        }

        public int Firmware
        {
            get { return firmware; }
            set { firmware = value; }
        }

        public int BuildNumber
        {
            get { return buildNumber; }
            set { buildNumber = value; }
        }

        public int Serial
        {
            get { return serial; }
            set { serial = value; }
        }

        public int EnrollMode
        {
            get { return enrollMode; }
            set { enrollMode = value; }
        }

        public int ResponseDelay
        {
            get { return responseDelay; }
            set { responseDelay = value; }
        }

        public int TipoTemplate
        {
            get { return tipoTemplate; }
            set { tipoTemplate = value; }
        }

        public int TamanhoTemplate
        {
            get { return tamanhoTemplate; }
            set { tamanhoTemplate = value; }
        }

        public int QuantidadeTemplateUsr
        {
            get { return quantidadeTemplateUsr; }
            set { quantidadeTemplateUsr = value; }
        }

        public int QuantidadeTemplatesCadastardas
        {
            get { return quantidadeTemplatesCadastardas; }
            set { quantidadeTemplatesCadastardas = value; }
        }

        public int TotalDigitaisCadastradas
        {
            get { return totalDigitais; }
            set { totalDigitais = value; }
        }

        public UsuarioBio this[int indice]
        {
            get { return usuario[indice]; }
        }

        public int QuantidadeUsuarios
        {
            get { return usuario.Count; }
        }

        /// <summary>
        /// Always appends, even if the ID is already in the list, and returns the new index. The
        /// caller's array is copied, so later changes to it do not reach the stored user. A null
        /// array leaves TemplatesData null.
        /// </summary>
        public int AdicionaUsuario(int idUsuario, int numeroTemplates, byte[] templatesData)
        {
            UsuarioBio usuarioTemp = new UsuarioBio();
            usuarioTemp.UserID = idUsuario;
            usuarioTemp.NumOfTemplates = numeroTemplates;
            if (templatesData != null)
            {
                usuarioTemp.TemplatesData = new byte[templatesData.Length];
                templatesData.CopyTo(usuarioTemp.TemplatesData, 0);
            }
            usuario.Add(usuarioTemp);
            return (usuario.Count) - 1;
        }

        /// <summary>
        /// Merges by ID. When the ID already exists, numeroTemplates is added to the stored count
        /// and the given levels are ignored. For example, user 7 holding 2 templates plus an add of
        /// 3 becomes 5, and the existing index is returned. A new ID is appended with its levels.
        /// </summary>
        public int AdicionaUsuario(int idUsuario, int numeroTemplates, byte adminLevel, byte securityLevel)
        {
            int indice = IndexOf(idUsuario);
            if (indice == -1)
            {
                UsuarioBio usuarioTemp = new UsuarioBio();
                usuarioTemp.UserID = idUsuario;
                usuarioTemp.NumOfTemplates = numeroTemplates;
                usuarioTemp.AdminLevel = adminLevel;
                usuarioTemp.SecurityLevel = securityLevel;
                usuario.Add(usuarioTemp);
                return (usuario.Count) - 1;
            }
            else
            {
                usuario[indice].NumOfTemplates += numeroTemplates;
                return indice;
            }
        }

        /// <summary>
        /// Linear scan that returns the first matching position, or -1 when the ID is absent.
        /// </summary>
        public int IndexOf(int idUsuario)
        {
            for (int i = 0; i < usuario.Count; i++)
            {
                if (usuario[i].UserID == idUsuario)
                    return i;
            }
            return -1;
        }

        public void Clear()
        {
            usuario.Clear();
        }
        /// <summary>
        /// A null destination is ignored. Otherwise the destination's list is cleared before the
        /// counters are overwritten. RegistroUsuario is not transferred, so destination users keep
        /// fresh 51-byte buffers.
        /// </summary>
        public void CopyTo(UsuariosBio destinationUsr)
        {
            if (destinationUsr == null)
                return;
            destinationUsr.Clear();
            destinationUsr.quantidadeDigitaisDisponiveis = this.quantidadeDigitaisDisponiveis;
            destinationUsr.firmware = this.firmware;
            destinationUsr.buildNumber = this.buildNumber;
            destinationUsr.serial = this.serial;
            destinationUsr.enrollMode = this.enrollMode;
            destinationUsr.responseDelay = this.responseDelay;
            destinationUsr.tipoTemplate = this.tipoTemplate;
            destinationUsr.tamanhoTemplate = this.tamanhoTemplate;
            destinationUsr.quantidadeTemplateUsr = this.quantidadeTemplateUsr;
            destinationUsr.quantidadeTemplatesCadastardas = this.quantidadeTemplatesCadastardas;
            destinationUsr.totalDigitais = this.totalDigitais;

            int indice;
            for (int i = 0; i < this.usuario.Count; i++)
            {
                // The appending overload keeps every entry, including repeated IDs, at the same
                // index as in the source. Because of this, this[i] and destinationUsr[indice]
                // refer to the same user when the levels are copied. Each user's template bytes
                // are duplicated, not shared.
                indice = destinationUsr.AdicionaUsuario(this.usuario[i].UserID, this.usuario[i].NumOfTemplates,
                      this.usuario[i].TemplatesData);
                destinationUsr[indice].SecurityLevel = this[i].SecurityLevel;
                destinationUsr[indice].AdminLevel = this[i].AdminLevel;
            }
        }
    }
}
