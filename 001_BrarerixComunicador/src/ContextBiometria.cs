/*
 * Wraps a StrategyBiometria chosen by the caller and forwards every biometric reader operation to
 * it. Each method passes its arguments through unchanged and returns the strategy's result as it
 * is, so return codes and exceptions come from the strategy. The strategy is fixed at
 * construction, and no member replaces it, so one context always drives the same reader
 * implementation.
 */
using System.IO;
using Brarerix.LogEventos;
using Brarerix.Net.Protocolo;
using Brarerix.Util;

namespace Brarerix.Comunicador
{
    internal class ContextBiometria
    {
        /// <summary>
        /// Assigned only in the constructor; a null strategy makes every later call throw
        /// NullReferenceException.
        /// </summary>
        private StrategyBiometria _StrategyBiometria;

        public ContextBiometria(StrategyBiometria Strategy)
        {
            _StrategyBiometria = Strategy;
        }

        public int OnOffBiometricReader(bool enableBiometricReader)
        {
            return _StrategyBiometria.OnOffBiometricReader(enableBiometricReader);
        }

        public int ReadInfoBiometricReader(UsuariosBio usuariosBio)
        {
            return _StrategyBiometria.ReadInfoBiometricReader(usuariosBio);
        }

        public int ListarUsuarios()
        {
            return _StrategyBiometria.ListarUsuarios();
        }

        public bool CarregarUsuariosArquivo(FileStream arquivoOrigem, UsuariosBio usuariosBio)
        {
            return _StrategyBiometria.CarregarUsuariosArquivo(arquivoOrigem, usuariosBio);
        }

        public bool GravarArquivoUsuarios(FileStream arquivoDestino, UsuariosBio usuariosBioConBKP)
        {
            return _StrategyBiometria.GravarArquivoUsuarios(arquivoDestino, usuariosBioConBKP);
        }

        public int ApagarTodosTemplates()
        {
            return _StrategyBiometria.ApagarTodosTemplates();
        }

        public int GravarResolucao(bool baixaResolucao)
        {
            return _StrategyBiometria.GravarResolucao(baixaResolucao);
        }

        public int RestaurarPadrao(IniFile arquivoConfiguracaoBio, int quantidadeTemplatesCadastardas)
        {
            return _StrategyBiometria.RestaurarPadrao(arquivoConfiguracaoBio, quantidadeTemplatesCadastardas);
        }

        /// <summary>
        /// The false default for exportacaoDigitais is applied at each call site, so callers that
        /// omit it pass false to the strategy.
        /// </summary>
        public int CriarBackup(object usuariosBioBKP, FileStream arquivoBackup, bool exportacaoDigitais = false)
        {
            return _StrategyBiometria.CriarBackup(usuariosBioBKP, arquivoBackup, exportacaoDigitais);
        }

        public int GravarTemplate(string crachaUsuario, string[] templates)
        {
            return _StrategyBiometria.GravarTemplate(crachaUsuario, templates);
        }

        public int ExcluirDigitaisUsuario(string idUsuario)
        {
            return _StrategyBiometria.ExcluirDigitaisUsuario(idUsuario);
        }

        /// <summary>
        /// The three ref arguments reach the strategy by reference, so whatever it writes to the
        /// template array, the concatenated string and the count is seen by the caller.
        /// </summary>
        public int lerDigitaisUsuario(Funcionario cracha, ref string[] templatesIndividuias, ref string templatesConcatenados, ref int quantDigitaisTemplate)
        {
            return _StrategyBiometria.lerDigitaisUsuario(cracha, ref templatesIndividuias, ref templatesConcatenados, ref quantDigitaisTemplate);
        }

        public int RestauraBKPDigitais(object usuariosBioRestaurar, string fileName)
        {
            return _StrategyBiometria.RestauraBKPDigitais(usuariosBioRestaurar, fileName);
        }

        /// <summary>
        /// Hands the strategy the packet protocol, the response wait time, the equipment number and
        /// the log it works with; this context keeps no copy of them.
        /// </summary>
        public void ConfiguraClasse(ProtocoloPacotes protocolo, int tempoEsperaRespostaBio, string numeroEquipamento, Log logEventos)
        {
            _StrategyBiometria.ConfiguraClasse(protocolo, tempoEsperaRespostaBio, numeroEquipamento, logEventos);
        }

        /// <summary>
        /// These setters only pass callbacks on to the strategy; the context itself stores no
        /// delegate.
        /// </summary>
        public void SetUsuarioBiometriaDelegate(UsuarioBiometriaDelegate onUsuarioBiometria)
        {
            _StrategyBiometria.SetUsuarioBiometriaDelegate(onUsuarioBiometria);
        }

        public void SetProgressoOperacao(ProgressoBiometriaDelegate progressoBiometriaDelegate)
        {
            _StrategyBiometria.SetProgressoOperacao(progressoBiometriaDelegate);
        }

        public void SetConfiguraProgresso(ProgressoBiometriaDelegate configuraProgresso)
        {
            _StrategyBiometria.SetConfiguraProgresso(configuraProgresso);
        }

        public int AtualizaFirmware(FileStream arquivoFirmware)
        {
            return _StrategyBiometria.AtualizaFirmware(arquivoFirmware);
        }

        public int PersonalizaLeitorBio(string valorPersonalizado)
        {
            return _StrategyBiometria.PersonalizaLeitorBio(valorPersonalizado);
        }

        public int GravarUsuarioDB(byte[] registro)
        {
            return _StrategyBiometria.GravarUsuarioDB(registro);
        }

        /// <summary>
        /// Forwards to the strategy; the context keeps holding the same strategy reference
        /// afterwards.
        /// </summary>
        public void Finalizar()
        {
            _StrategyBiometria.Finalizar();
        }
    }
}
