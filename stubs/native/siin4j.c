/* STAND-IN: não é a biblioteca nativa siin4j do fabricante. Só as duas funções que NativeLibrary.cs (003_lantavex)
 * declara: verbose_base escreve a linha no stderr; siin_start_service chama onStart, espera SIGINT ou SIGTERM e
 * então chama onStop. */
#include <errno.h>
#include <signal.h>
#include <stdio.h>
#include <unistd.h>

static int sinal_pipe[2] = { -1, -1 };

int verbose_base(const char *msg)
{
    int n = fprintf(stderr, "%s\n", msg ? msg : "");
    fflush(stderr);
    return n;
}

static void ao_sinal(int s)
{
    char c = (char)s;
    if (write(sinal_pipe[1], &c, 1) < 0) { }
}

void siin_start_service(int verbosity, void (*onStart)(void), void (*onStop)(void))
{
    struct sigaction sa, antes_int, antes_term;
    char c;

    if (pipe(sinal_pipe) != 0)
        return;
    sa.sa_handler = ao_sinal;
    sigemptyset(&sa.sa_mask);
    sa.sa_flags = SA_RESTART;
    sigaction(SIGINT, &sa, &antes_int);
    sigaction(SIGTERM, &sa, &antes_term);

    if (onStart)
        onStart();
    while (read(sinal_pipe[0], &c, 1) < 0 && errno == EINTR)
        ;
    if (onStop)
        onStop();

    sigaction(SIGINT, &antes_int, NULL);
    sigaction(SIGTERM, &antes_term, NULL);
    close(sinal_pipe[0]);
    close(sinal_pipe[1]);
}
