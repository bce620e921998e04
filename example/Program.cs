// O papel do terminal, e só ele: semeia os substitutos com um pequeno trabalho, resolve o aplicativo Fertil do
// contêiner, chama a ação pedida e mostra a tela a que ela chegou e as mensagens exibidas.
// Uso: dotnet run --project example -- <Navegacao|ConfiguracaoOperacao|ConfiguracaoInstalacao|ConfiguracaoManutencao|
//      RelatorioIndicadores|RelatorioMapa|RelatorioAlarmes> <configuração, ex.: Posicional_1_Grupo_1_Pulverizador>
using System.Collections;
using System.Windows.Input;
using Autofac;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Modelo.Dados;
using Solribex.Mapa;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.Terminal;
using Solribex.Maquina.Cadastro.Armazenamento;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.DependencyInversion;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

// Runs one action of the fertilizer application against seeded in-memory data and prints where it
// ends up. It checks for two arguments: an action name and a value of the configuration enum. It
// builds the container, seeds storage with a small job, and resolves the application and the
// navigation controller. It then starts the chosen action, gives the screen time to settle, and
// prints the top screen's properties and every message the dialog collected. Bad input returns 2.
// Otherwise it returns 0, even when the action faulted.
if (args.Length != 2 || !Enum.TryParse<IdentidadeConfiguracaoAplicativoFertilizacao>(args[1], out var configuracao))
{
    Console.Error.WriteLine("Uso: <Navegacao|ConfiguracaoOperacao|ConfiguracaoInstalacao|ConfiguracaoManutencao|RelatorioIndicadores|RelatorioMapa|RelatorioAlarmes> <configuração>");
    return 2;
}

using var container = Terminal.Montar(new FertilAplicativoModeloApresentacaoContainerRegistration());
// Seeding runs before the application is resolved or any action starts, so storage and the current
// session already hold the job when the application first reads them.
await Semear(container, configuracao);

var aplicativo = container.Resolve<AplicativoFertilizacao>();
// The printed screen is read from this controller's Telas, so the output depends on it being the
// controller the application pushes its screens onto.
var navegacao = container.Resolve<NavigationController>();
// The switch only starts the task. An unrecognised name maps to null, so no action runs.
// CancellationToken.None means the navigation action is never cancelled from here.
Task? acao = args[0] switch
{
    "Navegacao" => aplicativo.Navegacao(CancellationToken.None),
    "ConfiguracaoOperacao" => aplicativo.ConfiguracaoOperacao(),
    "ConfiguracaoInstalacao" => aplicativo.ConfiguracaoInstalacao(),
    "ConfiguracaoManutencao" => aplicativo.ConfiguracaoManutencao(),
    "RelatorioIndicadores" => aplicativo.RelatorioIndicadores(),
    "RelatorioMapa" => aplicativo.RelatorioMapa(),
    "RelatorioAlarmes" => aplicativo.RelatorioAlarmes(),
    _ => null
};
if (acao is null)
{
    Console.Error.WriteLine($"Ação desconhecida: {args[0]}");
    // Returning here still disposes the container, because it was declared with using.
    return 2;
}

// A tela fica aberta até o operador sair dela: espera-se que ela assente.
await Task.WhenAny(acao, Task.Delay(500));
// A map screen is given a 3D map control, then Carregando is polled every 10 ms up to 200 times
// (about 2 s). The program carries on even if the map is still loading.
if (navegacao.Telas.LastOrDefault() is ModeloApresentacaoMapaTrabalho mapa)
{
    mapa.Mapa3DInterface = new ControleMapa3D();
    for (var i = 0; i < 200 && mapa.Carregando; i++)
        await Task.Delay(10);
}
// If the action is still running after this wait, the current state is printed anyway.
await Task.WhenAny(acao, Task.Delay(300));

// A faulted task's Exception is an AggregateException. Only its first inner exception is printed,
// and the exit code stays 0.
if (acao.IsFaulted)
    Console.WriteLine($"Erro: {acao.Exception!.InnerException!.GetType().Name}: {acao.Exception.InnerException.Message}");
// The last entry in Telas is taken as the screen on top. Depth 2 lets nested objects print two
// levels below it.
if (navegacao.Telas.LastOrDefault() is { } tela)
{
    Console.WriteLine($"Tela: {tela.GetType().Name}");
    Mostrar(tela, "  ", 2);
}
else
    Console.WriteLine("Nenhuma tela aberta.");
// Messages are printed whether or not a screen is open.
foreach (var mensagem in container.Resolve<MessageDialog>().Exibidas)
    Console.WriteLine($"Mensagem [{mensagem.Nivel}] {mensagem.Titulo}: {mensagem.Texto}");
return 0;

// Walks public properties by reflection and skips null values. Simple values print as name =
// value. Collections print their count and the first 10 items. Other objects print their type name
// and are expanded only while profundidade is above zero. For example, at depth 2 a list item is
// expanded at depth 1, and the items inside it, at depth 0, print by ToString.
static void Mostrar(object objeto, string recuo, int profundidade)
{
    // Indexers are excluded because GetValue without index arguments would throw for them.
    foreach (var propriedade in objeto.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
    {
        // Command properties are skipped, since only state is shown.
        if (typeof(ICommand).IsAssignableFrom(propriedade.PropertyType))
            continue;
        var valor = propriedade.GetValue(objeto);
        switch (valor)
        {
            case null:
                break;
            // This case must stay above the IEnumerable case: string implements IEnumerable and
            // would otherwise be listed character by character.
            case string or ValueType:
                Console.WriteLine($"{recuo}{propriedade.Name} = {valor}");
                break;
            case IEnumerable itens:
                // The whole sequence is enumerated just to count it, even though at most 10 items
                // are printed.
                var lista = itens.Cast<object?>().ToList();
                Console.WriteLine($"{recuo}{propriedade.Name} ({lista.Count}):");
                foreach (var item in lista.Take(10))
                    if (item is ItemNavegarCarrossel carrossel)
                        Console.WriteLine($"{recuo}  - {carrossel.Nome}");
                    else if (item is null or string or ValueType || profundidade == 0)
                        Console.WriteLine($"{recuo}  - {item}");
                    else
                    {
                        Console.WriteLine($"{recuo}  - {item.GetType().Name}");
                        Mostrar(item, recuo + "    ", profundidade - 1);
                    }
                break;
            default:
                Console.WriteLine($"{recuo}{propriedade.Name}: {valor.GetType().Name}");
                // Only types whose namespace starts with Solribex are expanded, which keeps the
                // walk out of framework objects.
                if (profundidade > 0 && valor.GetType().Namespace?.StartsWith("Solribex") == true)
                    Mostrar(valor, recuo + "  ", profundidade - 1);
                break;
        }
    }
}

// Um trabalho pequeno: a configuração dada, a sessão do dispositivo nesse trabalho, duas sessões de indicadores,
// alguns alarmes, algumas faixas de telemetria e as metas de dose.
static async Task Semear(IContainer container, IdentidadeConfiguracaoAplicativoFertilizacao configuracao)
{
    // All records share device 1 and job 1. aplicando pairs the device with the Fertil type and
    // keys every session, alarm and telemetry record below.
    var armazenamento = container.Resolve<ArmazenamentoTerminal>();
    var dispositivo = new IdentidadeDispositivo(1);
    var trabalho = new IdentidadeTrabalho(1);
    var aplicando = new IdentidadeDispositivoAplicando(dispositivo, IdentidadeTipoAplicacao.Fertil);

    // The configuration comes from the enum value given on the command line, with an empty
    // parameter collection.
    armazenamento.DefinirDispositivoAplicativo(new DispositivoAplicativo(FabricaIdentidadeAplicativo.Fertilizacao,
        ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(configuracao), new ColecaoParametroAplicativo([])));
    armazenamento.AdicionarTrabalho(dispositivo, new Trabalho(trabalho, "Talhão Norte"));
    // The current session points at this device and job, so the application works on the seeded
    // job.
    container.Resolve<SessaoDoDispositivoCorrente>().Sessao = new SessaoDoDispositivo(new(dispositivo), new(trabalho));

    // The values scale with numero. Session 1 gets 400 applied, 3 of area and 60 of time; session
    // 2 gets 800, 6 and 120. Transit stays at 15, and yield is 3.5 and then 4.5.
    for (var numero = 1; numero <= 2; numero++)
        armazenamento.AdicionarSessaoDeTrabalho(new SessaoDeTrabalho(new IdentidadeSessaoDeTrabalho(aplicando, trabalho, numero),
            new ColecaoValorIndicador([
                new(FabricaIdentidadeIndicadorFertil.TotalAplicadoP1, 400f * numero),
                new(FabricaIdentidadeIndicadorFertil.AreaTrabalhada, 3f * numero),
                new(FabricaIdentidadeIndicadorFertil.TempoTrabalhado, 60f * numero),
                new(FabricaIdentidadeIndicadorFertil.TempoTranslado, 15f),
                new(FabricaIdentidadeIndicadorFertil.TempoImprodutivo, 5f * numero),
                new(FabricaIdentidadeIndicadorFertil.RendimentoTrabalhado, 2.5f + numero)])));

    // The first name appears twice, so repeated alarms are represented. Each alarm gets a
    // timestamp 10 minutes after the previous one. Integer division 1 + i / 2 puts alarms 0 and 1
    // in session 1 and alarm 2 in session 2.
    string[] alarmes = ["Nível baixo do tanque", "Rotação fora da faixa", "Nível baixo do tanque"];
    for (var i = 0; i < alarmes.Length; i++)
        await armazenamento.AdicionarApontamentoAlarme(new ApontamentoAlarme(
            new IdentidadeApontamentoAlarme(new IdentidadeAlarme(IdentidadeTipoAplicacao.Fertil, alarmes[i]),
                new DataHora(new DateTime(2026, 12, 1, 8, 10 * i, 0)), aplicando),
            new IdentidadeSessaoDeTrabalho(aplicando, trabalho, 1 + i / 2)));

    // Três faixas de 20 m x 50 m, lado a lado, perto de -23°, -47° (longitude, latitude em graus).
    var secoes = Enumerable.Range(0, 3).Select(i =>
    {
        // Each strip starts 0.0002 degrees east of the previous one and is that wide, so
        // neighbouring strips share an edge. Real dose is 110, 120 and 130, error 0, 2 and 4, rpm
        // 40, 41 and 42, and speed is always 8.
        var x = -47.0 + i * 0.0002;
        var poligono = new Polygon2D([new(x, -23.0), new(x + 0.0002, -23.0), new(x + 0.0002, -23.00045), new(x, -23.00045)]);
        return new SecaoTelemetriaContinua(GeoPolygon2D.FromDegreePolygon(in poligono), new ColecaoValorSensor([
            new(FabricaIdentidadeSensorFertil.DoseRealP1, 110f + 10 * i),
            new(FabricaIdentidadeSensorFertil.ErroDaDoseP1, 2f * i),
            new(FabricaIdentidadeSensorFertil.RpmRealP1, 40f + i),
            new(FabricaIdentidadeSensorFertil.Velocidade, 8f)]));
    }).ToArray();
    // Telemetry is attached only to session 2.
    armazenamento.AdicionarTelemetriaContinua(new TelemetriaContinuaGeometria(new IdentidadeSessaoDeTrabalho(aplicando, trabalho, 2), secoes));

    var trabalhoPorAplicacao = new TrabalhoPorAplicacao(new IdentidadeTrabalhoPorAplicacao(trabalho, IdentidadeTipoAplicacao.Fertil));
    // Only the theoretical dose target is set, with mean 120 and range 100 to 150. All three
    // seeded real doses fall inside that range.
    var metas = new MetasSensorFertil { DoseTeoricaP1 = new MetaSensor { Media = 120, Minimo = 100, Maximo = 150 } };
    // The job's targets are replaced with the list built from these targets.
    trabalhoPorAplicacao.SubstituirMeta(metas.ListarValorMetaSensor().ToArray());
    armazenamento.DefinirTrabalhoPorAplicacao(dispositivo, trabalhoPorAplicacao);
}
