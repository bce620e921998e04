/*
 * Builds the terminal's dependency container with the Fertil app registrations and a test screen
 * context, and gives the tests typed access to it. Configurar stores a device app, and
 * AbrirTrabalho stores a work and makes the device session apply to it. The tests use these before
 * starting navigation. Screens open asynchronously, so the Esperar helpers poll until a value
 * shows up or a timeout fires. ContextoDeTela runs each posted callback with itself installed as
 * the current context.
 */
using Autofac;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Apresentacao.Terminal;
using Solribex.Maquina.Cadastro.Armazenamento;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.DependencyInversion;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

/// <summary>O terminal com o aplicativo Fertil registrado, como o terminal real o monta.</summary>
public sealed class TerminalDeTeste : IDisposable
{
    /// <summary>
    /// These fixed identities are reused by the report tests, so the sessions built there match the
    /// work opened by AbrirTrabalho.
    /// </summary>
    public static readonly IdentidadeDispositivo Dispositivo = new(1);
    public static readonly IdentidadeTrabalho Trabalho = new(7);

    /// <summary>
    /// Each instance builds its own container, so registered singletons live only as long as one
    /// test's terminal.
    /// </summary>
    public IContainer Container { get; } = Terminal.Montar(new FertilAplicativoModeloApresentacaoContainerRegistration(), new ContextoDeTelaRegistration());

    public T Resolver<T>() where T : notnull => Container.Resolve<T>();

    public NavigationController Navegacao => Resolver<NavigationController>();

    public MessageDialog Mensagens => Resolver<MessageDialog>();

    public ArmazenamentoTerminal Armazenamento => Resolver<ArmazenamentoTerminal>();

    /// <summary>
    /// The app is stored with an empty parameter collection; the operation tests call this a second
    /// time with a different identity.
    /// </summary>
    public void Configurar(IdentidadeConfiguracaoAplicativoFertilizacao configuracao) =>
        Armazenamento.DefinirDispositivoAplicativo(new DispositivoAplicativo(FabricaIdentidadeAplicativo.Fertilizacao,
            ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(configuracao), new ColecaoParametroAplicativo([])));

    /// <summary>A sessão do dispositivo passa a aplicar no trabalho, guardado no terminal.</summary>
    public void AbrirTrabalho(string nome = "Talhão 3")
    {
        // Both steps are needed: a session pointing at an unstored work makes the report show a
        // message instead of opening.
        Armazenamento.AdicionarTrabalho(Dispositivo, new Trabalho(Trabalho, nome));
        Resolver<SessaoDoDispositivoCorrente>().Sessao = new SessaoDoDispositivo(new(Dispositivo), new(Trabalho));
    }

    /// <summary>Espera a tela do topo ser um <typeparamref name="T"/> (as telas rodam de forma assíncrona).</summary>
    public Task<T> EsperarTela<T>() where T : class =>
        Esperar(() => Navegacao.Telas.LastOrDefault() as T);

    /// <summary>
    /// The helper polls up to 500 times, 10 ms apart, so it waits at least about 5 seconds before
    /// throwing TimeoutException; it returns the first non-null value.
    /// </summary>
    public static async Task<T> Esperar<T>(Func<T?> valor) where T : class
    {
        for (var i = 0; i < 500; i++)
        {
            if (valor() is { } resultado)
                return resultado;
            await Task.Delay(10);
        }
        throw new TimeoutException("A condição esperada não aconteceu.");
    }

    /// <summary>
    /// A true condition maps to a non-null string, so the class-constrained overload can serve
    /// plain conditions.
    /// </summary>
    public static Task Esperar(Func<bool> condicao) => Esperar(() => condicao() ? "ok" : null);

    public void Dispose() => Container.Dispose();

    /// <summary>
    /// This registers ContextoDeTela as a single instance, exposed through its abstractions.
    /// </summary>
    private sealed class ContextoDeTelaRegistration() : ImmutableContainerBuilder([CreateSingleton<ContextoDeTela>().WithAbstractions()]);
}

/// <summary>O contexto da tela do terminal: roda o que lhe mandam sendo o contexto corrente, para que se veja o que a
/// tela muda fora dele.</summary>
public sealed class ContextoDeTela : SynchronizationContext
{
    /// <summary>
    /// This is true only on a thread that is inside Send.
    /// </summary>
    public bool Corrente => Current == this;

    /// <summary>
    /// The base Post queues the work to the thread pool, and routing it through Send makes this
    /// context current while the callback runs.
    /// </summary>
    public override void Post(SendOrPostCallback d, object? state) => base.Post(_ => Send(d, state), null);

    public override void Send(SendOrPostCallback d, object? state)
    {
        // The previous context is restored in finally, so a throwing callback does not leave this
        // context installed on a pool thread.
        var anterior = Current;
        SetSynchronizationContext(this);
        try
        {
            d(state);
        }
        finally
        {
            SetSynchronizationContext(anterior);
        }
    }
}
