/*
 * STAND-IN de SwitchCV.dll (a DLL nativa cujas funções UCBioAPI_* a 002 chama por DllImport).
 * Cada UCBioAPI_* repassa a chamada, com os mesmos argumentos, à função que o lado gerenciado registrou
 * para aquele nome: o carregador em stubs/SwitchCV/ registra uma vez, por SwitchCV_DefinirTabela, os
 * métodos de UCBioBSP.MetodosExportados (a 004). Um nome ainda sem função devolve
 * FUCTION_NOT_SUPPORTED (22), como UCBioAPI.Error.
 * As funções UCBioAPI_SC_* (cartão sem contato) não têm par no sensor Cama: são respondidas aqui por um
 * cartão em memória, de 16 setores com 4 blocos de 16 bytes de dados cada, e um trailer por setor
 * (chave A, bits de acesso, chave B; de fábrica as chaves são FF FF FF FF FF FF).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERRO_NENHUM 0
#define ERRO_PARAMETRO 21                   /* INVALID_PARAMETER */
#define ERRO_NAO_SUPORTADA 22               /* FUCTION_NOT_SUPPORTED */
#define ERRO_CARTAO 1537                    /* SMARTCARD_FUNCTION_FAILED */

/* ---------------------------------------------------------------- tabela registrada pelo gerenciado */

#define MAX_FUNCOES 128
static struct { char *nome; void *funcao; } tabela[MAX_FUNCOES];
static int quant_funcoes = 0;

/* Recebe n nomes e os ponteiros das funções gerenciadas que os atendem; substitui o registro anterior. */
void SwitchCV_DefinirTabela(int n, const char **nomes, void **funcoes)
{
    int i;
    for (i = 0; i < quant_funcoes; i++) free(tabela[i].nome);
    quant_funcoes = 0;
    for (i = 0; i < n && i < MAX_FUNCOES; i++) {
        tabela[i].nome = strdup(nomes[i]);
        tabela[i].funcao = funcoes[i];
        quant_funcoes++;
    }
}

static void *procura(const char *nome)
{
    int i;
    for (i = 0; i < quant_funcoes; i++)
        if (strcmp(tabela[i].nome, nome) == 0) return tabela[i].funcao;
    return NULL;
}

/* Exporta `exportado` com a assinatura dada e repassa à função registrada sob `nome`. */
#define REPASSA(tipo, exportado, nome, falta, params, args) \
    typedef tipo (*tipo_##exportado) params; \
    tipo exportado params { \
        tipo_##exportado fn_ = (tipo_##exportado)procura(nome); \
        if (fn_ == NULL) return falta; \
        return fn_ args; \
    }
#define UC(nome, params, args) REPASSA(uint32_t, UCBioAPI_##nome, "UCBioAPI_" #nome, ERRO_NAO_SUPORTADA, params, args)

typedef uint32_t u32;
typedef void *ptr;

UC(Init, (u32 *h), (h))
UC(Terminate, (u32 h), (h))
UC(GetVersion, (u32 h, ptr v), (h, v))
UC(GetInitInfo, (u32 h, uint8_t t, ptr p), (h, t, p))
UC(SetInitInfo, (u32 h, uint8_t t, ptr p), (h, t, p))
UC(EnumerateDeviceEx, (u32 h, u32 *n, int16_t **ids, ptr *info, u32 r, ptr pr), (h, n, ids, info, r, pr))
UC(OpenDevice, (u32 h, int16_t id), (h, id))
UC(OpenDeviceEx, (u32 h, int16_t id, u32 r, ptr pr), (h, id, r, pr))
UC(CloseDevice, (u32 h, int16_t id), (h, id))
UC(GetDeviceInfo, (u32 h, int16_t id, uint8_t t, ptr p), (h, id, t, p))
UC(SetDeviceInfo, (u32 h, int16_t id, uint8_t t, ptr p), (h, id, t, p))
REPASSA(int16_t, UCBioAPI_GetOpenedDeviceID, "UCBioAPI_GetOpenedDeviceID", 0, (u32 h), (h))
UC(CheckFinger, (u32 h, int32_t *b), (h, b))
UC(FreeFIRHandle, (u32 hFIR), (hFIR))
UC(GetExtendedFIRFromHandle, (u32 hFIR, ptr fir, u32 fmt), (hFIR, fir, fmt))
UC(GetExtendedHeaderFromHandle, (u32 hFIR, ptr cab, u32 fmt), (hFIR, cab, fmt))
UC(FreeFIR, (ptr fir), (fir))
UC(FreePayload, (ptr p), (p))
UC(GetExtendedTextFIRFromHandle, (u32 hFIR, ptr t, int32_t w, u32 fmt), (hFIR, t, w, fmt))
UC(FreeTextFIR, (ptr t), (t))
UC(Capture, (u32 h, uint16_t prop, u32 *fir, int32_t tempo, u32 *audit, ptr wo), (h, prop, fir, tempo, audit, wo))
UC(Process, (u32 h, ptr in, u32 *out), (h, in, out))
UC(CreateTemplate, (u32 h, ptr cap, ptr arm, u32 *novo, ptr pl), (h, cap, arm, novo, pl))
UC(VerifyMatch, (u32 h, ptr a, ptr b, int32_t *r, ptr pl), (h, a, b, r, pl))
UC(VerifyMatchEx, (u32 h, ptr a, ptr b, int32_t *r, ptr pl, ptr op), (h, a, b, r, pl, op))
UC(Enroll, (u32 h, ptr arm, u32 *novo, ptr pl, int32_t tempo, u32 *audit, ptr wo), (h, arm, novo, pl, tempo, audit, wo))
UC(Verify, (u32 h, ptr arm, int32_t *r, ptr pl, int32_t tempo, u32 *audit, ptr wo), (h, arm, r, pl, tempo, audit, wo))
REPASSA(int32_t, UCBioAPI_SetSkinResource, "UCBioAPI_SetSkinResource", 0, (char *c), (c))
/* Export */
UC(FIRToTemplate, (u32 h, ptr in, ptr ed, u32 tipo), (h, in, ed, tipo))
UC(ImportDataToFIREx, (u32 h, ptr ed, uint16_t prop, uint16_t tipo, u32 *out, ptr r), (h, ed, prop, tipo, out, r))
UC(FreeExportData, (ptr ed), (ed))
UC(AuditFIRToImage, (u32 h, ptr in, ptr ad), (h, in, ad))
UC(FreeExportAuditData, (ptr ad), (ad))
/* FastSearch */
UC(InitFastSearchEngine, (u32 h), (h))
UC(TerminateFastSearchEngine, (u32 h), (h))
UC(SetFastSearchInitInfo, (u32 h, uint8_t t, ptr p), (h, t, p))
UC(GetFastSearchInitInfo, (u32 h, uint8_t t, ptr p), (h, t, p))
UC(AddFIRToFastSearchDB, (u32 h, ptr in, u32 id, ptr si), (h, in, id, si))
UC(RemoveFpFromFastSearchDB, (u32 h, ptr fp), (h, fp))
UC(RemoveUserFromFastSearchDB, (u32 h, u32 id), (h, id))
UC(IdentifyFIRFromFastSearchDB, (u32 h, ptr in, u32 nivel, ptr fp, ptr cb), (h, in, nivel, fp, cb))
UC(ClearFastSearchDB, (u32 h), (h))
UC(SaveFastSearchDBToFile, (u32 h, char *arq), (h, arq))
UC(LoadFastSearchDBFromFile, (u32 h, char *arq), (h, arq))
UC(GetFpCountFromFastSearchDB, (u32 h, u32 *n), (h, n))
UC(CheckFpExistInFastSearchDB, (u32 h, ptr fp, int32_t *existe), (h, fp, existe))

/* ---------------------------------------------------------------- o cartão em memória */

#define SETORES 16
#define BLOCOS 4
#define TAM_BLOCO 16
#define AUTH_KEYA 0x60
#define AUTH_KEYB 0x61

enum { CARTAO_OCIOSO, CARTAO_PRONTO, CARTAO_ATIVO, CARTAO_PROTOCOLO, CARTAO_PARADO };

static struct {
    int iniciado;
    uint8_t dados[SETORES][BLOCOS][TAM_BLOCO];
    uint8_t chave_a[SETORES][6], acesso[SETORES][4], chave_b[SETORES][6];
} cartao;
static const uint8_t uid[4] = { 0x5C, 0x21, 0xA7, 0x3E };
static const uint8_t atqa[2] = { 0x04, 0x00 };
static const uint8_t sak = 0x28;                 /* MIFARE 1K que também fala ISO 14443-4 */
static int rf_ligado = 0, estado = CARTAO_OCIOSO, cid_atual = 0;

static void inicia_cartao(void)
{
    int s;
    if (cartao.iniciado) return;
    for (s = 0; s < SETORES; s++) {
        memset(cartao.chave_a[s], 0xFF, 6);
        memset(cartao.chave_b[s], 0xFF, 6);
        cartao.acesso[s][0] = 0xFF; cartao.acesso[s][1] = 0x07; cartao.acesso[s][2] = 0x80; cartao.acesso[s][3] = 0x69;
    }
    /* bloco 0 do setor 0: o do fabricante (UID, BCC, SAK, ATQA), só de leitura */
    memcpy(cartao.dados[0][0], uid, 4);
    cartao.dados[0][0][4] = uid[0] ^ uid[1] ^ uid[2] ^ uid[3];
    cartao.dados[0][0][5] = sak;
    cartao.dados[0][0][6] = atqa[0];
    cartao.dados[0][0][7] = atqa[1];
    cartao.iniciado = 1;
}

/* Põe n bytes na resposta, se couberem. */
static uint32_t responde(uint8_t *buf, uint16_t *tam, const uint8_t *dados, int n)
{
    if (buf == NULL || tam == NULL || *tam < n) return ERRO_PARAMETRO;
    memcpy(buf, dados, n);
    *tam = (uint16_t)n;
    return ERRO_NENHUM;
}

/* O cartão no campo, o setor existente e a chave certa para o modo pedido (NULL: FF FF FF FF FF FF). */
static uint32_t autentica(uint8_t modo, uint8_t setor, const uint8_t *chave)
{
    static const uint8_t padrao[6] = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
    inicia_cartao();
    if (!rf_ligado) return ERRO_CARTAO;
    if (setor >= SETORES || (modo != AUTH_KEYA && modo != AUTH_KEYB)) return ERRO_PARAMETRO;
    if (chave == NULL) chave = padrao;
    if (memcmp(chave, modo == AUTH_KEYA ? cartao.chave_a[setor] : cartao.chave_b[setor], 6) != 0) return ERRO_CARTAO;
    return ERRO_NENHUM;
}

uint32_t UCBioAPI_SC_RFPowerOn(u32 h, uint16_t led) { inicia_cartao(); rf_ligado = 1; estado = CARTAO_OCIOSO; return ERRO_NENHUM; }
uint32_t UCBioAPI_SC_RFPowerOff(u32 h, uint16_t led) { rf_ligado = 0; estado = CARTAO_OCIOSO; return ERRO_NENHUM; }

uint32_t UCBioAPI_SC_ReadSerial(u32 h, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    if (!rf_ligado || estado == CARTAO_PARADO) return ERRO_CARTAO;
    return responde(buf, tam, uid, 4);
}

uint32_t UCBioAPI_SC_ReadBlock(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint32_t r = autentica(modo, setor, chave);
    if (r != ERRO_NENHUM) return r;
    if (bloco >= BLOCOS) return ERRO_PARAMETRO;
    return responde(buf, tam, cartao.dados[setor][bloco], TAM_BLOCO);
}

uint32_t UCBioAPI_SC_WriteBlock(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    uint32_t r = autentica(modo, setor, chave);
    if (r != ERRO_NENHUM) return r;
    if (bloco >= BLOCOS || dados == NULL) return ERRO_PARAMETRO;
    if (setor == 0 && bloco == 0) return ERRO_CARTAO;
    memcpy(cartao.dados[setor][bloco], dados, TAM_BLOCO);
    return ERRO_NENHUM;
}

uint32_t UCBioAPI_SC_ReadSectorFieldContent(u32 h, uint8_t modo, uint8_t inicio, uint8_t fim, uint8_t *chave, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    int s, n = (fim - inicio + 1) * BLOCOS * TAM_BLOCO;
    if (inicio > fim || buf == NULL || tam == NULL) return ERRO_PARAMETRO;
    for (s = inicio; s <= fim; s++) {
        uint32_t r = autentica(modo, (uint8_t)s, chave);
        if (r != ERRO_NENHUM) return r;
    }
    if (*tam < n) return ERRO_PARAMETRO;
    for (s = inicio; s <= fim; s++) memcpy(buf + (s - inicio) * BLOCOS * TAM_BLOCO, cartao.dados[s], BLOCOS * TAM_BLOCO);
    *tam = (uint16_t)n;
    return ERRO_NENHUM;
}

uint32_t UCBioAPI_SC_WriteSectorFieldContent(u32 h, uint8_t modo, uint8_t inicio, uint8_t fim, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    int s, b;
    if (inicio > fim || dados == NULL) return ERRO_PARAMETRO;
    for (s = inicio; s <= fim; s++) {
        uint32_t r = autentica(modo, (uint8_t)s, chave);
        if (r != ERRO_NENHUM) return r;
    }
    for (s = inicio; s <= fim; s++)
        for (b = 0; b < BLOCOS; b++)
            if (s != 0 || b != 0)
                memcpy(cartao.dados[s][b], dados + ((s - inicio) * BLOCOS + b) * TAM_BLOCO, TAM_BLOCO);
    return ERRO_NENHUM;
}

uint32_t UCBioAPI_SC_ReadSector(u32 h, uint8_t modo, uint8_t setor, uint8_t *chave, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    return UCBioAPI_SC_ReadSectorFieldContent(h, modo, setor, setor, chave, buf, tam, led);
}

uint32_t UCBioAPI_SC_WriteSector(u32 h, uint8_t modo, uint8_t setor, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    return UCBioAPI_SC_WriteSectorFieldContent(h, modo, setor, setor, chave, dados, led);
}

/* Bloco de valor: valor (little-endian), seu complemento, o valor de novo, e o endereço do bloco
 * alternado com seu complemento. Na API o valor vai e volta em 4 bytes big-endian. */
static void grava_valor(uint8_t *b, int32_t valor, uint8_t endereco)
{
    int i;
    for (i = 0; i < 4; i++) {
        b[i] = b[8 + i] = (uint8_t)((uint32_t)valor >> (8 * i));
        b[4 + i] = (uint8_t)~b[i];
    }
    b[12] = b[14] = endereco;
    b[13] = b[15] = (uint8_t)~endereco;
}

static int le_valor(const uint8_t *b, int32_t *valor)
{
    int i;
    for (i = 0; i < 4; i++)
        if (b[i] != b[8 + i] || b[i] != (uint8_t)~b[4 + i]) return 0;
    if (b[12] != b[14] || b[13] != b[15] || b[12] != (uint8_t)~b[13]) return 0;
    *valor = (int32_t)(b[0] | (b[1] << 8) | (b[2] << 16) | ((uint32_t)b[3] << 24));
    return 1;
}

static int32_t valor_api(const uint8_t *d) { return (int32_t)(((uint32_t)d[0] << 24) | (d[1] << 16) | (d[2] << 8) | d[3]); }

static uint32_t altera_valor(uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *dados, int sinal)
{
    int32_t valor;
    uint32_t r = autentica(modo, setor, chave);
    if (r != ERRO_NENHUM) return r;
    if (bloco >= BLOCOS || dados == NULL) return ERRO_PARAMETRO;
    if (setor == 0 && bloco == 0) return ERRO_CARTAO;
    if (sinal == 0) valor = 0;
    else if (!le_valor(cartao.dados[setor][bloco], &valor)) return ERRO_CARTAO;
    valor = (int32_t)((uint32_t)valor + (uint32_t)(sinal >= 0 ? valor_api(dados) : -valor_api(dados)));
    grava_valor(cartao.dados[setor][bloco], valor, (uint8_t)(setor * BLOCOS + bloco));
    return ERRO_NENHUM;
}

uint32_t UCBioAPI_SC_PreValue(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    return altera_valor(modo, setor, bloco, chave, dados, 0);
}

uint32_t UCBioAPI_SC_IncrementValue(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    return altera_valor(modo, setor, bloco, chave, dados, 1);
}

uint32_t UCBioAPI_SC_DecrementValue(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *dados, uint16_t led)
{
    return altera_valor(modo, setor, bloco, chave, dados, -1);
}

uint32_t UCBioAPI_SC_ReadValue(u32 h, uint8_t modo, uint8_t setor, uint8_t bloco, uint8_t *chave, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    int32_t valor;
    uint8_t d[4];
    uint32_t r = autentica(modo, setor, chave);
    if (r != ERRO_NENHUM) return r;
    if (bloco >= BLOCOS) return ERRO_PARAMETRO;
    if (!le_valor(cartao.dados[setor][bloco], &valor)) return ERRO_CARTAO;
    d[0] = (uint8_t)((uint32_t)valor >> 24); d[1] = (uint8_t)(valor >> 16); d[2] = (uint8_t)(valor >> 8); d[3] = (uint8_t)valor;
    return responde(buf, tam, d, 4);
}

uint32_t UCBioAPI_SC_WriteSectorTrailer(u32 h, uint8_t modo, uint8_t setor, uint8_t *chave, uint8_t *acesso, uint8_t *chave_a, uint8_t *chave_b, uint16_t led)
{
    uint32_t r = autentica(modo, setor, chave);
    if (r != ERRO_NENHUM) return r;
    if (acesso) memcpy(cartao.acesso[setor], acesso, 4);
    if (chave_a) memcpy(cartao.chave_a[setor], chave_a, 6);
    if (chave_b) memcpy(cartao.chave_b[setor], chave_b, 6);
    return ERRO_NENHUM;
}

/* ISO 14443-A: REQA só acorda um cartão ocioso; WUPA acorda também um parado (HLTA ou DESELECT). */
uint32_t UCBioAPI_SC_ReqA(u32 h, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    if (!rf_ligado || estado == CARTAO_PARADO) return ERRO_CARTAO;
    estado = CARTAO_PRONTO;
    return responde(buf, tam, atqa, 2);
}

uint32_t UCBioAPI_SC_WupA(u32 h, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    if (!rf_ligado) return ERRO_CARTAO;
    estado = CARTAO_PRONTO;
    return responde(buf, tam, atqa, 2);
}

uint32_t UCBioAPI_SC_HaltA(u32 h, uint16_t led)
{
    if (!rf_ligado || estado == CARTAO_OCIOSO || estado == CARTAO_PARADO) return ERRO_CARTAO;
    estado = CARTAO_PARADO;
    return ERRO_NENHUM;
}

/* Anticolisão e seleção: o UID e o SAK. */
uint32_t UCBioAPI_SC_Select(u32 h, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint8_t r[5];
    if (!rf_ligado || estado != CARTAO_PRONTO) return ERRO_CARTAO;
    memcpy(r, uid, 4);
    r[4] = sak;
    estado = CARTAO_ATIVO;
    return responde(buf, tam, r, 5);
}

uint32_t UCBioAPI_SC_TypeA_ActiveState(u32 h, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint8_t r[7];
    if (!rf_ligado) return ERRO_CARTAO;
    memcpy(r, atqa, 2);
    memcpy(r + 2, uid, 4);
    r[6] = sak;
    estado = CARTAO_ATIVO;
    return responde(buf, tam, r, 7);
}

/* RATS: o ATS (TL, T0 com FSCI 8 e TA/TB/TC presentes, TA, TB, TC); o cartão passa a ter o CID dado. */
uint32_t UCBioAPI_SC_Rats(u32 h, uint8_t fsdi, uint8_t cid, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    static const uint8_t ats[5] = { 0x05, 0x78, 0x80, 0x70, 0x02 };
    if (!rf_ligado || estado != CARTAO_ATIVO || cid > 14) return ERRO_CARTAO;
    cid_atual = cid;
    estado = CARTAO_PROTOCOLO;
    return responde(buf, tam, ats, 5);
}

uint32_t UCBioAPI_SC_PpsRequest(u32 h, uint8_t cid, uint8_t pps0, uint8_t pps1, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint8_t r = (uint8_t)(0xD0 | cid);
    if (!rf_ligado || estado != CARTAO_PROTOCOLO || cid != cid_atual) return ERRO_CARTAO;
    return responde(buf, tam, &r, 1);
}

/* Bloco I: o cartão não tem aplicações, então todo comando é respondido com 6D 00 (INS não suportada),
 * no bloco de mesmo número e com o CID quando o PCB o traz. */
uint32_t UCBioAPI_SC_BlockFormat(u32 h, uint8_t pcb, uint8_t cid_nad, uint8_t *inf, uint8_t tam_inf, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint8_t r[4];
    int n = 0;
    if (!rf_ligado || estado != CARTAO_PROTOCOLO) return ERRO_CARTAO;
    r[n++] = (uint8_t)(0x02 | (pcb & 0x09));
    if (pcb & 0x08) r[n++] = cid_nad;
    r[n++] = 0x6D;
    r[n++] = 0x00;
    return responde(buf, tam, r, n);
}

uint32_t UCBioAPI_SC_Deselect(u32 h, uint8_t cid_nad, uint8_t *buf, uint16_t *tam, uint16_t led)
{
    uint8_t r[2] = { 0xCA, cid_nad };
    if (!rf_ligado || estado != CARTAO_PROTOCOLO) return ERRO_CARTAO;
    estado = CARTAO_PARADO;
    return responde(buf, tam, r, 2);
}
