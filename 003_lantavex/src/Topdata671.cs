/*
 * Drives one device model through the Sdk_Inner_Rep InnerRepPlus_V5 API for the Topdata base class
 * and turns its list-based calls into JSON results. Each public operation opens a fresh handle
 * with open(), using the base's cpf, ip, chave and port, then sends a request and reads back the
 * answers. SendUsers sorts the input by cpf and passes the same array through InsertUsers and then
 * DeleteUsers. Each of those tags users with an "index", which handleEnviarLista uses to read the
 * device's per-entry outcome into results. GetEvents walks event records forward from currentNSR
 * and decodes each line into offs.
 */
using System;
using System.Linq;

namespace lantavex
{
	public class Topdata671 : Topdata
	{
		/// <summary>
		/// Overwrites the static Topdata.AGUARDANDO and Topdata.ERRO codes that GetInfo, GetTime
		/// and SetTime compare against. Because they are static, the new values apply to all
		/// Topdata instances.
		/// </summary>
		public Topdata671(Newtonsoft.Json.Linq.JObject c) : base(c)
		{
			Topdata.AGUARDANDO = 4;
			Topdata.ERRO = 1;
		}

		/// <summary>
		/// Returns null after logging when DefinirParametrosComunicacao reports 6, 1 or 2; any
		/// other return counts as success. The port is parsed after that call, so a non-numeric
		/// port throws instead of returning null.
		/// </summary>
		private Sdk_Inner_Rep.InnerRepPlus_V5 open()
		{
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep = new Sdk_Inner_Rep.InnerRepPlus_V5();

			innerRep.DefinirModeloRede(0);
			int ret = innerRep.DefinirParametrosComunicacao(cpf, ip, chave, 0);
			innerRep.DefinirPortaComunicacao(int.Parse(port));

			if (ret == 6)
			{
				verboseERROR("CPF invalido: " + cpf);
				return null;
			}
			else if (ret == 1)
			{
				verboseERROR("IP invalido: " + ip);
				return null;
			}
			else if (ret == 2)
			{
				verboseERROR("Erro chave: " + chave);
				return null;
			}

			verboseDEBUG("Definir parametros OK");

			return innerRep;
		}

		/// <summary>
		/// Characters 0-8 give the NSR and character 9 gives the record type. For type "3", the 11
		/// characters from offset 35 are stored as cpf. For example, a line beginning "0000001233"
		/// gives nsr 123 and tipo "3". A line shorter than these offsets makes Substring throw.
		/// </summary>
		private void decodeAFD(Newtonsoft.Json.Linq.JArray offs, string line)
		{
			Newtonsoft.Json.Linq.JObject row = new Newtonsoft.Json.Linq.JObject();
			string afd = line;
			string tipo, cpf;
			int nsr = int.Parse(line.Substring(0, 9));
			tipo = line.Substring(9, 1);

			row.Add("tipo_registro", tipo);
			row.Add("afd", afd);
			row.Add("nsr", nsr);

			if (tipo == "3")
			{
				cpf = line.Substring(35, 11);
				row.Add("cpf", cpf);
			}

			verboseDEBUG(row.ToString());

			offs.Add(row);
		}

		/// <summary>
		/// True only when every key is present, so an empty key array yields true.
		/// </summary>
		private bool ContainsKeys(Newtonsoft.Json.Linq.JObject obj, string[] keys)
		{
			foreach (string k in keys)
				if (!obj.ContainsKey(k))
					return false;

			return true;
		}

		/// <summary>
		/// Returns how many users were queued on the device list. It returns 0, and sends nothing,
		/// when no handle opens or no user was queued.
		/// </summary>
		private int InsertUsers(Newtonsoft.Json.Linq.JArray users, Newtonsoft.Json.Linq.JArray results)
		{
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;
			innerRep = open();

			int ret;
			int logged = 0;

			if (innerRep == null)
				return 0;

			innerRep.InicializarListaFuncionarios();

			string msg;
			// Flat key/default pairs read two at a time. A null default marks a required key, and
			// its absence rejects the user with code 130; any other default is added to the user
			// object.
			string[] DefaultValues =
			{
				"nome", null,
				"cpf", null,
				"codigo", null,
				"verificar_biometria", "0",
				"tipo_operacao", "1",
				"senha", "1234",
			};

			bool notify = false;

			foreach (Newtonsoft.Json.Linq.JObject user in users)
			{
				notify = false;

				/* This contacts are supposed to be on delete list. */
				if (user.ContainsKey("cpf") && ((string)user["tipo_operacao"] == "3" || (string)user["tipo"] == "excluir"))
					continue;

				for (int i = 0; i + 1 < DefaultValues.Length; i += 2)
				{
					if (!user.ContainsKey(DefaultValues[i]))
					{
						if (DefaultValues[i + 1] == null)
						{
							msg = MakeResultMsg(user, "Falha ao incluir: '" + DefaultValues[i] + "'", 130);
							AddResult(user, results, msg, 130);
							notify = true;
							break;
						}
						else
						{
							// This changes the caller's user object, so later stages such as
							// DeleteUsers see the filled-in defaults.
							user.Add(DefaultValues[i], DefaultValues[i + 1]);
						}
					}
				}
				if (notify) continue;

				string tipo_operacao = "";
				string tipo = "";

				string nome = user.GetValue("nome").ToString();
				string senha = user.GetValue("senha").ToString();

				string nome_exibicao = nome;

				string cpf = user.GetValue("cpf").ToString();
				string codigo = user.GetValue("codigo").ToString();
				string verificar_biometria = user.GetValue("verificar_biometria").ToString();

				if (user.ContainsKey("tipo_operacao"))
					tipo_operacao = user.GetValue("tipo_operacao").ToString();

				if (user.ContainsKey("tipo"))
					tipo = user.GetValue("tipo").ToString();

				bool receive_bio = true;

				// Strips every non-digit, so "123.456.789-09" is sent as "12345678909".
				cpf = System.Text.RegularExpressions.Regex.Replace(cpf, "[^0-9]", "");

				if (verificar_biometria == "0")
					receive_bio = false;

				if (tipo_operacao.Equals("3") || tipo.Equals("excluir"))
				{
					/* This contacts are supposed to be on delete list. */
					continue;
				}

				// Only the display name is capped at 15 characters; the full name is still sent as
				// nome.
				if (nome.Length > 15)
					nome_exibicao = nome.Substring(0, 15);

				// codigo fills three argument slots of the device call.
				ret = innerRep.IncluirFuncionariosLista(nome, cpf, codigo, codigo, codigo, nome_exibicao, senha, receive_bio);

				// index is the user's position in the device list, counted over accepted users
				// only, with the first at 0. handleEnviarLista passes it to LerResultado to read
				// that user's outcome.
				if (ret == 0)
					user.Add("index", logged);
				else
				{
					int code = 600;
					msg = MakeResultMsg(user, "Falha ao incluir", code);
					AddResult(user, results, msg, code);

					msg = Result.GetMsg(code);
					verboseDEBUG(msg);

					continue;
				}

				logged++;
			}

			if (logged <= 0)
				return 0;

			// Outcomes are collected whether or not the send succeeds, so each indexed user gets a
			// result either way.
			ret = innerRep.EnviarListaIndividualFuncionarios();

			if (ret == 0)
			{
				// Logs the device's reported count over the number queued, e.g. "3/4 empregados
				// incluidos.".
				msg = handleEnviarLista(innerRep, users, "inclusao", results) + "/" + logged + " empregados incluidos.";
				verboseINFO(msg);
			}
			else
			{
				handleEnviarLista(innerRep, users, "inclusao", results);
				msg = "Erro ao tentar incluir empregados... (" + ret + ")";
				verboseERROR(msg);
			}

			return logged;
		}

		/// <summary>
		/// Mirrors InsertUsers for entries whose tipo_operacao is "3" or whose tipo is "excluir",
		/// and returns how many were queued for exclusion.
		/// </summary>
		private int DeleteUsers(Newtonsoft.Json.Linq.JArray users, Newtonsoft.Json.Linq.JArray results)
		{
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;
			innerRep = open();

			int ret;
			int logged = 0;

			string msg = "";

			string tipo_operacao = "";
			string tipo = "";

			if (innerRep == null)
				return 0;

			innerRep.InicializarListaCpfFuncionariosExclusao();

			foreach (Newtonsoft.Json.Linq.JObject user in users)
			{
				if (!ContainsKeys(user, new string[] { "cpf" }))
					continue;
				// Clears indexes left by InsertUsers on this same array, so handleEnviarLista
				// reads outcomes only for users queued here, with numbering restarting at 0.
				user.Remove("index");

				tipo_operacao = "";
				tipo = "";

				string cpf = user.GetValue("cpf").ToString();
				cpf = System.Text.RegularExpressions.Regex.Replace(cpf, "[^0-9]", "");

				if (user.ContainsKey("tipo_operacao"))
					tipo_operacao = user.GetValue("tipo_operacao").ToString();

				if (user.ContainsKey("tipo"))
					tipo = user.GetValue("tipo").ToString();

				// Only users marked for deletion continue. Their biometric data is removed through
				// a separate list before the cpf is queued.
				if (!tipo_operacao.Equals("3") && !tipo.Equals("excluir"))
					continue;

				/*
				 * Delete biometria
				 */
				DeleteUserBio(innerRep, cpf);

				/*
				 * Delete user
				 */
				ret = innerRep.IncluirCpfFuncionarioListaExclusao(cpf);
				if (ret == 0)
				{
					// Post-increment gives the first queued user index 0, and logged ends up as
					// the count.
					user.Add("index", logged++);

					msg = Result.GetMsg(0);
					verboseDEBUG(msg);
				}
				else
				{
					int code = 700;
					msg = MakeResultMsg(user, "Falha ao excluir", code);
					AddResult(user, results, msg, code);

					msg = Result.GetMsg(code);
					verboseDEBUG(msg);
				}
			}

			if (logged <= 0)
				return 0;

			ret = innerRep.EnviarListaExclusaoFuncionarios();
			if (ret == 0)
			{
				ret = handleEnviarLista(innerRep, users, "exclusao", results);
				msg = ret + "/" + logged + " empregados excluidos.";
				verboseINFO(msg);
			}
			else
			{
				handleEnviarLista(innerRep, users, "exclusao", results);
				msg = "Erro ao tentar excluir empregados... (" + ret + ")";
				verboseERROR(msg);
			}

			return logged;
		}

		/// <summary>
		/// Appends one result per indexed user. Status 0 gives code 0, status 2 gives 104, and
		/// anything else gives 600 for inclusao or 700 for exclusao. The return is the device's
		/// LerQuantidade value, not the number of results added.
		/// </summary>
		private int handleEnviarLista(Sdk_Inner_Rep.InnerRepPlus_V5 innerRep, Newtonsoft.Json.Linq.JArray users, string operacao, Newtonsoft.Json.Linq.JArray results)
		{
			int qtd = innerRep.LerQuantidade();

			string msg;
			string cpf_lido;
			string result_msg;

			int status, code;

			if (operacao.Equals("inclusao"))
				code = 600;
			else
				code = 700;

			foreach (Newtonsoft.Json.Linq.JObject user in users)
			{
				// Users without an index were rejected or skipped earlier.
				if (!user.ContainsKey("cpf") || !user.ContainsKey("index"))
					continue;

				string index = user.GetValue("index").ToString();

				/* Update result. */
				innerRep.LerResultado(int.Parse(index));
				cpf_lido = innerRep.LerCPF();
				status = innerRep.LerStatus();

				/* Get result */
				if (status == 0)
				{
					msg = "CPF: " + cpf_lido + " " + operacao + " OK.";
					code = 0;
				}
				else if (status == 2)
				{
					msg = "CPF: " + cpf_lido + " CPF invalido.";
					code = 104;
				}
				else
				{
					msg = "CPF: " + cpf_lido + " Falha cadastro.";
					code = operacao.Equals("inclusao") ? 600 : 700;
				}

				result_msg = MakeResultMsg(user, msg, code);
				AddResult(user, results, result_msg, code);

				verboseERROR(msg);
			}

			return qtd;
		}

		/// <summary>
		/// Returns the NSR to request next time, or 0 after a connection, read or exception
		/// failure. Other returns are -1 for null offs, -2 when no handle opens and -3 when a
		/// request is refused.
		/// </summary>
		public override int GetEvents(Newtonsoft.Json.Linq.JArray offs)
		{
			int ret;
			int status;
			int total_read = 0;
			int nsr = currentNSR;
			string line;
			bool done = false;

			if (offs == null)
				return -1;

			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;
			innerRep = open();

			if (innerRep == null)
				return -2;

			verboseINFO("Consulta NSR: " + nsr);
			// Stops once offs holds more than 10 entries, so starting empty a call adds at most 11
			// rows.
			while (!done && offs.Count <= 10)
			{
				try
				{
					ret = innerRep.SolicitarRegistroNsr(nsr);

					if (ret != 0)
					{
						verboseERROR("Falha ao solicitar NSR: " + nsr);
						innerRep.FinalizarLeitura();
						return -3;
					}

					// nsr now points past the requested record. For example, starting at 100 and
					// reading 100 and 101, with status 3 on the second, the call returns 102.
					nsr++;

					status = innerRep.LerStatusColeta();
					// Polls once a second while status is 0 or 1, for at most 30 extra polls.
					for (int j = 0; status <= 1 && j < 30; j++)
					{
						System.Threading.Thread.Sleep(1000);
						status = innerRep.LerStatusColeta();
					}

					if (status == 5)
					{
						verboseERROR("Falha coleta (conexao)");
						nsr = 0; // IMPOSSIBLE TO GET STATUS, CONNECTION ERR.
						break;
					}
					else if (status == 4)
					{
						ret = innerRep.LerResultadoColeta();
						switch (ret)
						{
							case 3:
								verboseWARN("Registro inexistente.");
								// Steps back so the next call asks for the same record again.
								nsr--; // WITHOUT POINTS
								break;
							case 4:
								verboseERROR("Erro ao ler registro.");
								nsr = 0; // IMPOSSIBLE TO GET STATUS, READ ERR.
								break;
						}
						break;
					}
					line = innerRep.LerRegistroLinha();
					if (line == "" || line == null)
					{
						verboseERROR("Linha vazia");
						/* Nothing was gathered (despite it be successful). */
						break;
					}

					// The serial number is read once per call, before the first decoded line, and
					// its value isn't used here.
					if (total_read < 1)
						innerRep.LerNumSerieRep();

					decodeAFD(offs, line);
					total_read++;

					// Status 2 keeps looping, while status 3 ends the loop after this line.
					if (status == 2) // PROXIMO REGISTRO
					{
						/* Nothing to do. */
					}
					else if (status == 3) // ULTIMO REGISTRO
					{
						done = true; /* Break out of while because it's the last one. */
					}
				}
				catch (Exception)
				{
					verboseERROR("Falha coleta... (thread)");
					nsr = 0;
					break;
				}

			} // while

			// Every exit from the loop reaches this call; the -3 path calls FinalizarLeitura
			// itself before returning.
			innerRep.FinalizarLeitura();

			if (total_read > 0)
				verboseDEBUG("offs: " + offs.ToString());

			return nsr;
		}

		public override void GetInfo(Newtonsoft.Json.Linq.JObject info)
		{
			int ret;

			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;

			innerRep = open();
			if (innerRep == null)
				return;

			// An early return leaves info partly filled. printer is added only after the paper
			// request passes, and the other fields only when the info request returns neither ERRO
			// nor AGUARDANDO.
			ret = innerRep.SolicitarStatusPapel();
			if (ret == Topdata.ERRO)
				return;

			ret = innerRep.LerStatusPapel();
			// status_printer is indexed directly by the raw paper status value.
			info.Add("printer", status_printer[ret]);

			ret = innerRep.SolicitarInformacoesRep();
			if (ret == Topdata.ERRO)
			{
				/* Do nothing. */
			}
			else if (ret == Topdata.AGUARDANDO)
			{
				verboseWARN("Aguarda Info...");
			}
			else
			{
				info.Add("firmware", innerRep.LerVersaoFirmware());
				info.Add("modelo_biometrico", innerRep.LerModeloBiometrico());
				info.Add("status", innerRep.LerStatusRep());
				info.Add("serial", innerRep.LerNumSerieRep());
			}
		}

		/// <summary>
		/// Returns DateTime.MinValue for a missing handle, ERRO or AGUARDANDO. Otherwise it parses
		/// the clock text with pt-BR culture and throws if the text doesn't match the format.
		/// </summary>
		public override DateTime GetTime()
		{
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;

			innerRep = open();
			if (innerRep == null)
				return DateTime.MinValue;

			int ret = innerRep.SolicitarRelogio();

			if (ret == Topdata.ERRO)
				return DateTime.MinValue;
			else if (ret == Topdata.AGUARDANDO)
			{
				verboseWARN("Aguarda Time...");
				return DateTime.MinValue;
			}

			/* dd/mm/yy hh:mm:ss */
			string dateString = innerRep.LerRelogio();
			DateTime time = DateTime.ParseExact(dateString, "dd/MM/yy HH:mm:ss", new System.Globalization.CultureInfo("pt-BR"));

			return time;
		}

		/// <summary>
		/// Sends diff as an increment to the device clock. It returns true for any result other
		/// than ERRO or AGUARDANDO.
		/// </summary>
		public override bool SetTime(int diff)
		{
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;

			innerRep = open();
			if (innerRep == null)
				return false;

			int ret = innerRep.EnviarRelogioComIncremento(diff);
			if (ret == Topdata.ERRO)
				return false;
			else if (ret == Topdata.AGUARDANDO)
			{
				verboseWARN("Aguarda setTime...");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Insertion runs before deletion on the same sorted array, so DeleteUsers sees the indexes
		/// and defaults InsertUsers wrote. The return is the sum of both queued counts.
		/// </summary>
		public override int SendUsers(Newtonsoft.Json.Linq.JArray users, Newtonsoft.Json.Linq.JArray results)
		{
			int n_removed = 0;
			int n_inserted = 0;

			// A null array returns 0 without opening the device.
			if (users == null)
				return 0;

			/* Order by CPF so we won't mess with indexes being displaced. */
			var sortedUsers = new Newtonsoft.Json.Linq.JArray(
				users.OrderBy(obj => (string)obj["cpf"])
			);

			n_inserted = InsertUsers(sortedUsers, results);
			n_removed = DeleteUsers(sortedUsers, results);

			return n_inserted + n_removed;
		}

		/// <summary>
		/// Returns an empty array when no handle opens. Otherwise each device entry becomes an
		/// object whose nro_cartao array holds one object with the LerCartaoBarras value.
		/// </summary>
		public override Newtonsoft.Json.Linq.JArray GetUsers()
		{
			Newtonsoft.Json.Linq.JArray users = new Newtonsoft.Json.Linq.JArray();
			Sdk_Inner_Rep.InnerRepPlus_V5 innerRep;
			innerRep = open();
			if (innerRep == null)
				return users;

			innerRep.InicializarListaFuncionarios();
			innerRep.SolicitarListaFuncionarios();

			int qtd = innerRep.LerQtdeFuncionarios();
			for (int i = 0; i < qtd; i++)
			{
				Newtonsoft.Json.Linq.JObject user = new Newtonsoft.Json.Linq.JObject();
				Newtonsoft.Json.Linq.JArray nro_cartao = new Newtonsoft.Json.Linq.JArray();
				Newtonsoft.Json.Linq.JObject nro_cartao_payload = new Newtonsoft.Json.Linq.JObject();

				user.Add("nro_cartao", nro_cartao);

				innerRep.LerPosicaoFuncionario(i);

				user.Add("nome", innerRep.LerNome());
				user.Add("nome_exibicao", innerRep.LerNomeExibicao());
				user.Add("cpf", innerRep.LerCPF());
				user.Add("senha", innerRep.LerSenha());

				nro_cartao_payload.Add("nro", innerRep.LerCartaoBarras());
				nro_cartao.Add(nro_cartao_payload);

				users.Add(user);
			}

			return users;
		}

		/// <summary>
		/// Builds a one-cpf biometric list and sends it for exclusion; its return codes don't
		/// affect DeleteUsers.
		/// </summary>
		public void DeleteUserBio(Sdk_Inner_Rep.InnerRepPlus_V5 innerRep, string cpf)
		{
			innerRep.InicializarListaBio();
			innerRep.IncluirCpfFuncionarioListaBio(cpf);
			innerRep.EnviarListaBioExclusao();
		}

		/// <summary>
		/// Returns the constant 1500 without opening the device, and GetBio does the same.
		/// </summary>
		public override int SendBio(Newtonsoft.Json.Linq.JArray users, Newtonsoft.Json.Linq.JArray results)
		{
			return (1500);
		}

		public override int GetBio(Newtonsoft.Json.Linq.JArray users)
		{
			return (1500);
		}
	}
}
