/*
 * Validates a semicolon-separated user text file and packs its lines into 26-byte binary records,
 * ten to a page, in the given Paginas. AtualizarArquivo drives the sequence: it confirms the file
 * exists, ValidarArquivo checks every line into the shared linhasArquivo buffer, and only then are
 * the pages cleared and CriaPaginaUsuario turns each buffered line into a record through
 * MontaRegistraMemoria. The fields arquivo, linhasArquivo and paginas carry state between these
 * steps. SetcomunicadorObjetos must be called before any of them, because every check logs through
 * it.
 */
using System;
using System.Linq;
using System.Text;
using Brarerix.Util;
using System.IO;
using Brarerix.Comunicador.Atualizacao;

namespace Brarerix.Comunicador
{
    class Usuarios : StrategyAtualizacao
    {
        private string arquivo="";
        /// <summary>
        /// Capacity is 10*(1262-1)+1 = 12611 lines, enough for 1261 full pages plus one record on
        /// page 1262. ValidarArquivo rebuilds this buffer on each call, so lines from an earlier
        /// file never carry over.
        /// </summary>
        private LinhasArquivo linhasArquivo= new LinhasArquivo(TOTAL_USR_PORPAGINA*(TOTAL_PAGINASPERMITIDAS-1)+1,TAMANHO_MAXIMO_LINHA-5);

        /// <summary>
        /// A valid line is exactly 43 characters: badge 0–15, name 17–32, flags 34–36 and 38–40,
        /// and a one-digit type at 42, with ';' at 16, 33, 37 and 41. MontaRegistraMemoria relies
        /// on these fixed offsets.
        /// </summary>
        private const int TAMANHO_MAXIMO_LINHA = 43;
        /// <summary>
        /// A page keeps taking records while its occupancy plus one record stays within 264 bytes,
        /// so it holds 10 records (260 bytes).
        /// </summary>
        private const int TAMANHO_PAGINA =264;
        /// <summary>
        /// Record layout: bytes 0–7 are the badge from Conversor.InttoBcd, 8–23 the name, 24 the
        /// user type and 25 the flag byte.
        /// </summary>
        private const int TAMANHO_REGISTRO =26;
        private const int TOTAL_CAMPOS_LINHA = 5;
        private const int TOTAL_USR_PORPAGINA = 10;
        private const int TOTAL_PAGINASPERMITIDAS = 1262 ;

        private ComunicadorObjetos comunicadorObjetos;
        private Paginas paginas;        

       
        private bool ValidarArquivo(string arquivo)
        {
            StreamReader leitorArquivo;
            string linhaAtual="";
            string valorAtual="";
            int linhaArquivo=0;
            linhasArquivo= new LinhasArquivo(TOTAL_USR_PORPAGINA*(TOTAL_PAGINASPERMITIDAS-1)+1,TAMANHO_MAXIMO_LINHA-5);
            // Abre o arquivo
            leitorArquivo=new StreamReader(arquivo, Encoding.Default);
            try
            {
                while(!leitorArquivo.EndOfStream)
                {
                    linhaAtual=leitorArquivo.ReadLine();
                    // Valida tamanho da linha, deve ser sempre 43 caracteres.
                    if(linhaAtual.Length !=TAMANHO_MAXIMO_LINHA  )
                    {
                            comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta com o tamanho inválido. ", linhaArquivo,arquivo));
                            return false;
                    }
                    string [] campos = linhaAtual.Split(';');
                    // Valida número de campos da linha, deve ser sempre 5 campos.
                    if(campos.Length !=TOTAL_CAMPOS_LINHA)
                            {
                                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo, "Número de campos incorreto"));
                                return false;
                            }

                    // Fields are checked by position, and the first failing field logs its reason
                    // and rejects the whole file.
                    for(int i=0; i<campos.Length;i++)
                    {
                        switch(i)
                        {
                            case 0:// Cracha de acesso
                                if(!ValidarCracha(campos[i], linhaArquivo))
                                    return false;
                                    break;    
                            case 1: // Nome
                                if(!ValidarNome(campos[i], linhaArquivo, out valorAtual))
                                    return false;
                                 // The line is stored with the filtered name substituted, and the
                                 // later fixed-offset reads assume that substitute keeps 16
                                 // characters.
                                 linhaAtual=linhaAtual.Replace(campos[i], valorAtual);    
                                    break;       
                            case 2: // Utiliza leitor bio
                                if(!ValidarCampoBooleano(campos[i], linhaArquivo))
                                    return false;
                                    break;    
                            case 3: // Responsavel
                                if(!ValidarCampoBooleano(campos[i], linhaArquivo))
                                    return false;
                                    break;    
                            case 4: // Tipo usuario
                                if(!ValidarCampoTipoUsuario(campos[i], linhaArquivo))
                                    return false;
                                    break;                                                            
                        }                        
                    }
                    // A -1 is treated as a full buffer: an information entry is logged, the
                    // remaining lines are skipped, and validation still goes on with what was
                    // kept.
                    if(linhasArquivo.AdicionaLinha(linhaAtual) ==-1)
                    {
                        comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("A capacidade máxima do arquivo {0} foi atingida e as linhas excedentes serão descartadas. ",arquivo));
                        break;
                    } 
                    linhaArquivo++;                   
                }
                if(linhasArquivo.Count()==0)
                {
                    comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Não existe registro válido no arquivo {0}. ", arquivo));
                    return false;
                }

                //Verifica se existe crachas repetidos
                linhasArquivo.Ordenacao();
                // The adjacent-pair scan finds repeats only because Ordenacao is expected to bring
                // equal badges together. Badges are compared as parsed Int64 values, so texts that
                // differ but parse to the same number count as repeats.
                for(int i=0; i<linhasArquivo.Count()-1 ; i++)
                {

                    Int64 chaveVisitanteAtual= Int64.Parse(linhasArquivo[i].ValorLidoArquivo.Substring(0, 16));
                    Int64 chaveVisitanteProximo= Int64.Parse(linhasArquivo[i+1].ValorLidoArquivo.Substring(0, 16));
                    if(Equals(chaveVisitanteAtual, chaveVisitanteProximo))// Repeteco
                    {
                        comunicadorObjetos.LogEventos.AdicionarErro(string.Format("O arquivo {0} esta inválido: Motivo: O cracha {1} esta repetido. ", arquivo, linhasArquivo[i].ValorLidoArquivo.Substring(0, 16)));
                        return false;
                    }                                        
                }
                return true;
            }
            finally
            {
                leitorArquivo.Close();
                leitorArquivo=null;
            }
            
        }
        private bool ValidarCracha(string valorLido, int linhaArquivo)
        {
            // Sixteen digits are at most 9999999999999999, which fits in Int64, so a TryParse
            // failure means non-integer text rather than overflow. Its default
            // NumberStyles.Integer also admits a sign or surrounding spaces.
            if(valorLido.Length !=16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo,"O crachá não possui 16 caracteres"));
                return false;
            }
            // Procura pro caracteres inválidos
            Int64 crachaValor;
            if(!Int64.TryParse(valorLido, out crachaValor))
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo, "O crachá não é um inteiro válido"));
                return false;
            }
            return true;
        }
        private bool ValidarNome(string valorLido, int linhaArquivo, out string novoValorAtual)
        {
            string auxValor="";
            novoValorAtual="";
            if(valorLido.Length !=16)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo,"O nome não possui 16 caracteres"));
                return false;
            }
            // Each character passes through Util.GetLowASCIIValidChar and the results are
            // concatenated; the length is checked before filtering, not after.
            for(int i=0; i<valorLido.Length; i++)
            {
                auxValor=auxValor+Util.GetLowASCIIValidChar(valorLido[i]);
            }
            // Devolve o valor atualizado com os caracteres validos
            novoValorAtual=auxValor;
            return true;
            
        }
        private bool ValidarCampoBooleano(string valorLido, int linhaArquivo)
        {
            // Verifica se o tamanho é igual a 3 
            if(valorLido.Length  !=3)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo,"O valor do campo deve ser SIM ou NAO"));
                return false;
            }
            // Verifica o valor do campo 
            if(string.Equals(valorLido, "SIM", StringComparison.CurrentCultureIgnoreCase) || 
                string.Equals(valorLido, "NAO", StringComparison.CurrentCultureIgnoreCase))
                return true;
            // Reached for three-letter values other than SIM or NAO; the comparison ignores case
            // under the current culture, so "sim" or "Nao" pass.
            comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo,"O valor do campo deve ser SIM ou NAO"));
            return false;
        }
        private bool ValidarCampoTipoUsuario(string valorLido, int linhaArquivo)
        {
            if(valorLido.Length !=1)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo,"O campo TipoUsuario possui mais de 1 caractere"));
                return false;
            }
            // Procura pro caracteres inválidos
            Int16 valorNumerico; 

            if(!Int16.TryParse(valorLido, out valorNumerico))
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo, "O campo TipoUsuario não possui um inteiro válido"));
                return false;
            }
            // Accepts exactly 0 through 7; a one-character value that parses can only be a digit,
            // so this rejects 8 and 9.
            if(valorNumerico==0 || valorNumerico==1 || valorNumerico==2 || 
                valorNumerico==4 || valorNumerico==3 || valorNumerico==5 || 
                valorNumerico==6 || valorNumerico==7 )
                return true;
            comunicadorObjetos.LogEventos.AdicionarErro(string.Format("A linha {0} do arquivo {1} esta inválida: Motivo: {2}. ", linhaArquivo, arquivo, "O valor do campo TipoUsuario esta incorreto"));
            return false;
        }

        
        /// <summary>
        /// Returns 0 on success, 103 for a missing file, 101 for a failed validation, 2 when a
        /// record cannot be built and 102 when more than TOTAL_PAGINASPERMITIDAS pages result.
        /// </summary>
        public int AtualizarArquivo(string caminhoArquivo,string nomeArquivo, Paginas paginas)
        {
            //Verificar se foi passado o arquivo de usuario
            bool resultado=Util.VerificarExisteArquivo(caminhoArquivo, nomeArquivo, comunicadorObjetos.LogEventos);
            arquivo="";
            if(resultado)
            {
                arquivo=Util.PutSlash(caminhoArquivo)+nomeArquivo;
            }
            else
            {
                comunicadorObjetos.LogEventos.AdicionarInformacao(string.Format("O arquivo de usuários não foi localizado no caminho {0}. ", caminhoArquivo));
                return 103;
            }
            // Validation runs before paginas is touched, so a missing or invalid file leaves the
            // caller's pages as they were.
            if(!this.ValidarArquivo(arquivo))
                return 101;
            
            //Inicializa a paginas
            this.paginas=paginas;
            paginas.Clear();
            if(!CriaPaginaUsuario())
                return 2;
            //Verifica se o limite de páginas foi excedido
            if(paginas.QuantidadePaginas > TOTAL_PAGINASPERMITIDAS)
            {
                comunicadorObjetos.LogEventos.AdicionarErro(string.Format("Com o arquivo {0} o limite de usuário foi excedido. ", arquivo));
                return 102;
            }
            return 0;
        }
        public void SetcomunicadorObjetos(ComunicadorObjetos comunicadorObjetos)
        {
            this.comunicadorObjetos=comunicadorObjetos;
        }


        /// <summary>
        /// Builds one 26-byte record from a validated line at fixed offsets. Any exception from
        /// Substring or Parse is logged and yields false, with registro left null.
        /// </summary>
        private bool MontaRegistraMemoria(string valorLinha,out byte[] registro)
        {
            byte [] novaLinha = new byte[TAMANHO_REGISTRO];
            String valorCampo;
            byte valorPerfil=0xFF;
            registro=null;
            try
            {
                // Converte e adiciona cracha
                valorCampo = valorLinha.Substring(0, 16);
                Brarerix.Util.Conversor.InttoBcd(Int64.Parse(valorCampo), 8, novaLinha, 0);

                // The name is trimmed and then padded with '\0' to 16, so "ANA" followed by 13
                // spaces becomes "ANA" plus 13 zero bytes; each char is cast to byte.
                valorCampo = valorLinha.Substring(17, 16).Trim();
                valorCampo = valorCampo.PadRight(16, '\0');
     
                //Adiciona o nome
                int posicaoAtual=8;
                for(int j=0; j<valorCampo.Length; j++)
                {
                    
                    novaLinha[posicaoAtual]=(byte)valorCampo[j];
                    posicaoAtual++;
                }
                // Adiciona o tipo de usuario
                valorCampo = valorLinha.Substring(42, 1);
                novaLinha[posicaoAtual]=(byte)Int16.Parse(valorCampo);
                posicaoAtual++;
                //adiciona o perfil dos usuarios
                valorPerfil=0;
                if(string.Equals(valorLinha.Substring(34, 3),"NAO",StringComparison.CurrentCultureIgnoreCase))
                    valorPerfil++;
                if(string.Equals(valorLinha.Substring(38, 3),"SIM",StringComparison.CurrentCultureIgnoreCase))
                    valorPerfil+=2;
                   
                novaLinha[posicaoAtual]=valorPerfil;

                registro=novaLinha;

                return true;

                
            }catch(Exception e)
            {
                comunicadorObjetos.LogEventos.AdicionarExcecao(string.Format("Erro ao montar o registro da memória do arquivo {0}. ", arquivo),e);
                return false;
            }

        }

        /// <summary>
        /// Tracing ten records, occupancy runs 0, 26, …, 234, and the tenth still fits (234+26 =
        /// 260 ≤ 264). The eleventh would reach 286, so it opens a new page created at 26 bytes
        /// with occupancy reset to 0.
        /// </summary>
        private bool CriaPaginaUsuario()
        {
            // Variaveis da montagem de  pages
            byte [] registro;
            byte [] temp;
            int indice;
            int ocupacao=0;

            // Cria primeira pagina
            indice=paginas.AdicionaPagina(0);
            for(int i=0; i<linhasArquivo.Count(); i++)
            {
                
                if(!this.MontaRegistraMemoria(linhasArquivo[i].ValorLidoArquivo,out registro))
                    return false;
                if(ocupacao+TAMANHO_REGISTRO > TAMANHO_PAGINA )// Não cabe mais dados na pagina anterior
                {
                    indice=paginas.AdicionaPagina(TAMANHO_REGISTRO);
                    ocupacao=0;
                }
                else // Aumenta o tamanho da pagina anterior em 26 posições
                {
                    temp=paginas[indice].DadosPagina;
                    // Array.Resize allocates a new array, so the result must be assigned back to
                    // DadosPagina before the copy writes the record at offset ocupacao.
                    Array.Resize(ref temp,paginas[indice].DadosPagina.Length+TAMANHO_REGISTRO);
                    paginas[indice].DadosPagina=temp;
                }
                Array.Copy(registro,0,paginas[indice].DadosPagina,ocupacao,TAMANHO_REGISTRO);
                ocupacao+=TAMANHO_REGISTRO;
            }
            // Set only when every line has been turned into a record.
            paginas.ComandoDados=(byte)TipoAtualizacao.Usuarios;
            return true;
        }
        
    }
}
