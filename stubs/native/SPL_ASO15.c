/*
 * STAND-IN de SPL_ASO15.dll (SDK nativo do sensor biométrico Cama ASO15), usado pela 004 (ASO15_DEF).
 * Simula um sensor de digitais: o dedo posto no sensor é o nome na variável de ambiente SPL_ASO15_DEDO, ou
 * na primeira linha do arquivo que ela nomeia (vazio ou ausente: nenhum dedo; "ruim": um dedo que só dá
 * leituras instáveis, -22). A captura guarda a
 * imagem do dedo (BMP) e um template de 498 bytes derivado do nome do dedo, com um pouco de ruído por
 * leitura; o dedo "sai" do sensor após cada template e volta na próxima captura. A comparação devolve 0
 * quando os dois templates são do mesmo dedo. Só as funções que a 004 chama.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define TAM_TEMPLATE 498

static int iniciado = 0;
static int levantado = 0;            /* o dedo saiu do sensor depois do último template */
static int imagem_ok = 0;            /* há uma imagem capturada desde o último template */
static char dedo_imagem[128];        /* o dedo da imagem capturada */
static unsigned int leituras = 0;    /* conta as leituras, semente do ruído */
static unsigned char brilho = 100;

/* O dedo é o valor de SPL_ASO15_DEDO ou, se ele nomeia um arquivo, a primeira linha do arquivo (lida a cada vez). */
static const char *dedo_atual(void)
{
    static char lido[128];
    const char *d = getenv("SPL_ASO15_DEDO");
    FILE *f;
    if (d && *d && (f = fopen(d, "r")) != NULL)
    {
        if (!fgets(lido, sizeof lido, f)) lido[0] = 0;
        fclose(f);
        lido[strcspn(lido, "\r\n")] = 0;
        d = lido;
    }
    return (d && *d) ? d : NULL;
}

static unsigned int semente(const char *nome)
{
    unsigned int h = 2166136261u;
    while (*nome) { h ^= (unsigned char)*nome++; h *= 16777619u; }
    return h;
}

static unsigned int proximo(unsigned int *s)
{
    *s = *s * 1103515245u + 12345u;
    return (*s >> 16) & 0x7FFF;
}

int SFEP_Initialize(void)
{
    if (iniciado) return -8;
    iniciado = 1;
    return 0;
}

int SFEP_Uninitialize(void)
{
    if (!iniciado) return -1;
    iniciado = 0;
    return 0;
}

/* A base interna do sensor fica vazia: nada do que a 004 chama grava nela (os templates ficam na CamaBio). */
int SFEP_SetDatabasePath(const char *caminho)
{
    (void)caminho;
    return 0;
}

int SFEP_RemoveAll(void)
{
    return 0;
}

int SFEP_GetBrightness(unsigned char *b)
{
    if (!b) return -1;
    *b = brilho;
    return 0;
}

int SFEP_GetEnrollCount(void)
{
    return 0;
}

int SFEP_SetConfig(void *hwnd)
{
    (void)hwnd;
    return 0;
}

int SFEP_IsFingerPress(void)
{
    return dedo_atual() != NULL && !levantado;
}

/* timeout em segundos: espera um dedo até esgotar (-21); sem sensor iniciado, -10; dedo "ruim", -22. */
int SFEP_CaptureFingerImage(unsigned int timeout)
{
    unsigned int espera = 0;
    if (!iniciado) return -10;
    levantado = 0;
    while (dedo_atual() == NULL)
    {
        if (espera >= timeout * 1000u) return -21;
        usleep(50000);
        espera += 50;
    }
    if (strcmp(dedo_atual(), "ruim") == 0) return -22;
    snprintf(dedo_imagem, sizeof dedo_imagem, "%s", dedo_atual());
    imagem_ok = 1;
    leituras++;
    return 0;
}

/* Grava a imagem capturada: cristas escuras em anéis sobre fundo claro, centradas conforme o dedo. */
int SFEP_CurrentSaveBMP(const char *caminho, int w, int h)
{
    FILE *f;
    unsigned int s, cx, cy, linha = (unsigned int)((w * 3 + 3) & ~3), tam;
    unsigned char cab[54] = { 'B', 'M' }, *px;
    int x, y;
    if (!imagem_ok || !caminho || w <= 0 || h <= 0) return -1;
    s = semente(dedo_imagem);
    cx = w / 4 + proximo(&s) % (w / 2);
    cy = h / 4 + proximo(&s) % (h / 2);
    tam = linha * h;
    px = calloc(1, tam);
    if (!px) return -1;
    for (y = 0; y < h; y++)
        for (x = 0; x < w; x++)
        {
            long dx = x - (long)cx, dy = y - (long)cy;
            unsigned char v = ((dx * dx + dy * dy) / 90 + (s & 7)) % 3 == 0 ? 60 : 235;
            memset(px + (h - 1 - y) * linha + x * 3, v, 3);
        }
    *(unsigned int *)(cab + 2) = 54 + tam;
    *(unsigned int *)(cab + 10) = 54;
    *(unsigned int *)(cab + 14) = 40;
    *(int *)(cab + 18) = w;
    *(int *)(cab + 22) = h;
    *(unsigned short *)(cab + 26) = 1;
    *(unsigned short *)(cab + 28) = 24;
    *(unsigned int *)(cab + 34) = tam;
    f = fopen(caminho, "wb");
    if (!f) { free(px); return -1; }
    fwrite(cab, 1, 54, f);
    fwrite(px, 1, tam, f);
    fclose(f);
    free(px);
    return 0;
}

/* 498 bytes do dedo da imagem (quase todos não nulos) com ruído em 10 bytes por leitura; o dedo sai. */
int SFEP_CreateTemplate(unsigned char *t)
{
    unsigned int s, r = leituras * 2654435761u;
    int i;
    if (!t) return -1;
    if (!imagem_ok) return -11;
    s = semente(dedo_imagem);
    for (i = 0; i < TAM_TEMPLATE; i++)
        t[i] = (i % 12 == 11) ? 0 : (unsigned char)(1 + proximo(&s) % 255);
    for (i = 0; i < 10; i++)
        t[proximo(&r) % TAM_TEMPLATE] = (unsigned char)(1 + proximo(&r) % 255);
    imagem_ok = 0;
    levantado = 1;
    return 0;
}

/* Bytes iguais: entre templates do mesmo dedo só o ruído difere; entre dedos diferentes quase nada. */
static int iguais(const unsigned char *a, const unsigned char *b)
{
    int i, n = 0;
    for (i = 0; i < TAM_TEMPLATE; i++) n += a[i] == b[i];
    return n;
}

/* 0 quando combinam; o nível (1 a 9) exige de 50% a 90% dos bytes iguais. */
int SFEP_Match2Template(unsigned char *a, unsigned char *b, unsigned char nivel)
{
    if (!a || !b) return -1;
    if (nivel < 1) nivel = 1;
    if (nivel > 9) nivel = 9;
    return iguais(a, b) * 100 >= TAM_TEMPLATE * (45 + 5 * nivel) ? 0 : 1;
}

/* Junta três leituras: devem ser do mesmo dedo; o resultado é o byte mais frequente de cada posição. */
int SFEP_GetTemplateForRegister(unsigned char *tres, unsigned char *res)
{
    int i;
    unsigned char *a = tres, *b = tres + TAM_TEMPLATE, *c = tres + 2 * TAM_TEMPLATE;
    if (!tres || !res) return -1;
    if (SFEP_Match2Template(a, b, 5) != 0 || SFEP_Match2Template(a, c, 5) != 0) return -2;
    for (i = 0; i < TAM_TEMPLATE; i++)
        res[i] = (b[i] == c[i]) ? b[i] : a[i];
    return 0;
}

/* -1: a base vazia não tem o dedo. */
int SFEP_RemoveTemplate(unsigned int usuario, unsigned char dedo)
{
    (void)usuario; (void)dedo;
    return -1;
}
