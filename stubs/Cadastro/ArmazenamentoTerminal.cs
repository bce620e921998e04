// Substituto do armazenamento do terminal Solribex: guarda em memória a configuração dos aplicativos, os trabalhos,
// os trabalhos por aplicação (metas e planejamento), as sessões de trabalho, os apontamentos de alarme e a
// telemetria contínua que o host puser nele; responde às consultas do barramento filtrando (dispositivo, trabalho,
// tipo de aplicação) e paginando; serializa o planejamento com System.Text.Json; publica ApontamentoAlarmeAlterado /
// ApontamentoAlarmeResumidoAlterado quando um alarme é adicionado.
using System.Text.Json;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Framework.Modelo.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Eventos;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Eventos;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;

namespace Solribex.Maquina.Cadastro.Armazenamento;

public sealed class ArmazenamentoTerminal
{
    private readonly Bus bus;
    private readonly object trava = new();
    private readonly Dictionary<IdentidadeAplicativo, DispositivoAplicativo> aplicativos = new();
    private readonly Dictionary<(IdentidadeDispositivo, IdentidadeTrabalho), Trabalho> trabalhos = new();
    private readonly Dictionary<(IdentidadeDispositivo, IdentidadeTrabalhoPorAplicacao), TrabalhoPorAplicacao> trabalhosPorAplicacao = new();
    private readonly List<SessaoDeTrabalho> sessoes = new();
    private readonly List<ApontamentoAlarme> alarmes = new();
    private readonly List<ApontamentoAlarmeResumido> alarmesResumidos = new();
    private readonly List<TelemetriaContinuaGeometria> telemetrias = new();

    public ArmazenamentoTerminal(Bus bus)
    {
        this.bus = bus;
        bus.RegistrarTratador<ObterDispositivoAplicativo, Result<DispositivoAplicativo, AvisosDispositivoAplicativo>>(
            m => Task.FromResult(ObterDispositivoAplicativo(m)));
        bus.RegistrarTratador<ObterTrabalho, Result<Trabalho, AvisosTrabalho>>(m => Task.FromResult(ObterTrabalho(m)));
        bus.RegistrarTratador<ObterTrabalhoPorAplicacao, Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>>(
            m => Task.FromResult(ObterTrabalhoPorAplicacao(m)));
        bus.RegistrarTratador<AdicionarTrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>(AdicionarTrabalhoPorAplicacao);
        bus.RegistrarTratador<AlterarTrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>(AlterarTrabalhoPorAplicacao);
        bus.RegistrarTratador<ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao, Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>(
            m => Task.FromResult(ObterSessoes(m)));
        bus.RegistrarTratador<ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>>(
            m => Task.FromResult(ObterAlarmes(m)));
        bus.RegistrarTratador<ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>>(
            m => Task.FromResult(ObterAlarmesResumidos(m)));
        bus.RegistrarTratador<ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao, Result<PaginaResultado<TelemetriaContinuaGeometria>, int>>(
            m => Task.FromResult(ObterTelemetrias(m)));
        RegistrarInformacao<InformacaoComTresShapesPoligono>();
    }

    // ---- o que o host põe no armazenamento e lê dele ----

    /// <summary>Guarda (ou troca) a configuração do aplicativo.</summary>
    public void DefinirDispositivoAplicativo(DispositivoAplicativo dispositivoAplicativo)
    {
        lock (trava)
            aplicativos[dispositivoAplicativo.IdentidadeAplicativo] = dispositivoAplicativo;
    }

    public void AdicionarTrabalho(IdentidadeDispositivo identidadeDispositivo, Trabalho trabalho)
    {
        lock (trava)
            trabalhos[(identidadeDispositivo, trabalho.Identidade)] = trabalho;
    }

    /// <summary>Guarda uma cópia do trabalho por aplicação (metas e planejamento) do dispositivo.</summary>
    public void DefinirTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, TrabalhoPorAplicacao trabalhoPorAplicacao)
    {
        lock (trava)
            trabalhosPorAplicacao[(identidadeDispositivo, trabalhoPorAplicacao.Identidade)] = trabalhoPorAplicacao.Copiar();
    }

    /// <summary>Uma cópia do trabalho por aplicação guardado, ou null.</summary>
    public TrabalhoPorAplicacao? LerTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidade)
    {
        lock (trava)
            return trabalhosPorAplicacao.GetValueOrDefault((identidadeDispositivo, identidade))?.Copiar();
    }

    /// <summary>Guarda a sessão; o dispositivo, o tipo de aplicação e o trabalho vêm da identidade dela.</summary>
    public void AdicionarSessaoDeTrabalho(SessaoDeTrabalho sessaoDeTrabalho)
    {
        lock (trava)
            sessoes.Add(sessaoDeTrabalho);
    }

    public Task AdicionarApontamentoAlarme(ApontamentoAlarme apontamentoAlarme)
    {
        lock (trava)
            alarmes.Add(apontamentoAlarme);
        return bus.Publish(new ApontamentoAlarmeAlterado(apontamentoAlarme));
    }

    public Task AdicionarApontamentoAlarmeResumido(ApontamentoAlarmeResumido apontamentoAlarmeResumido)
    {
        lock (trava)
            alarmesResumidos.Add(apontamentoAlarmeResumido);
        return bus.Publish(new ApontamentoAlarmeResumidoAlterado(apontamentoAlarmeResumido));
    }

    public void AdicionarTelemetriaContinua(TelemetriaContinuaGeometria telemetriaContinua)
    {
        lock (trava)
            telemetrias.Add(telemetriaContinua);
    }

    // ---- tratadores do barramento ----

    private Result<DispositivoAplicativo, AvisosDispositivoAplicativo> ObterDispositivoAplicativo(ObterDispositivoAplicativo mensagem)
    {
        lock (trava)
            return aplicativos.TryGetValue(mensagem.IdentidadeAplicativo, out var dispositivoAplicativo)
                ? dispositivoAplicativo
                : AvisosDispositivoAplicativo.NaoConfigurado;
    }

    private Result<Trabalho, AvisosTrabalho> ObterTrabalho(ObterTrabalho mensagem)
    {
        lock (trava)
            return trabalhos.TryGetValue((mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalho), out var trabalho)
                ? trabalho
                : AvisosTrabalho.TrabalhoNaoEncontrado;
    }

    private Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao> ObterTrabalhoPorAplicacao(ObterTrabalhoPorAplicacao mensagem)
    {
        lock (trava)
        {
            if (!TrabalhoExiste(mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao))
                return AvisosTrabalhoPorAplicacao.TrabalhoNaoEncontrado;
            return trabalhosPorAplicacao.TryGetValue((mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao), out var trabalhoPorAplicacao)
                ? trabalhoPorAplicacao.Copiar()
                : AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoNaoEncontrado;
        }
    }

    private Task<AvisosTrabalhoPorAplicacao> AdicionarTrabalhoPorAplicacao(AdicionarTrabalhoPorAplicacao mensagem)
    {
        var chave = (mensagem.IdentidadeDispositivo, mensagem.TrabalhoPorAplicacao.Identidade);
        lock (trava)
        {
            if (!TrabalhoExiste(mensagem.IdentidadeDispositivo, chave.Identidade))
                return Task.FromResult(AvisosTrabalhoPorAplicacao.TrabalhoNaoEncontrado);
            if (!trabalhosPorAplicacao.TryAdd(chave, mensagem.TrabalhoPorAplicacao.Copiar()))
                return Task.FromResult(AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoJaExiste);
        }
        return Task.FromResult(AvisosTrabalhoPorAplicacao.Nenhum);
    }

    private Task<AvisosTrabalhoPorAplicacao> AlterarTrabalhoPorAplicacao(AlterarTrabalhoPorAplicacao mensagem)
    {
        var chave = (mensagem.IdentidadeDispositivo, mensagem.TrabalhoPorAplicacao.Identidade);
        lock (trava)
        {
            if (!trabalhosPorAplicacao.ContainsKey(chave))
                return Task.FromResult(AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoNaoEncontrado);
            trabalhosPorAplicacao[chave] = mensagem.TrabalhoPorAplicacao.Copiar();
        }
        return Task.FromResult(AvisosTrabalhoPorAplicacao.Nenhum);
    }

    private Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho> ObterSessoes(ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao mensagem)
    {
        lock (trava)
        {
            if (!TrabalhoExiste(mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao))
                return AvisosSessaoDeTrabalho.TrabalhoNaoEncontrado;
            var doTrabalho = sessoes.Where(s => Pertence(s.Identidade, mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao));
            var ordenadas = mensagem.Decrescente
                ? doTrabalho.OrderByDescending(s => s.Identidade.Numero)
                : doTrabalho.OrderBy(s => s.Identidade.Numero);
            return PaginaResultado<SessaoDeTrabalho>.Paginar(ordenadas.ToArray(), mensagem.InicioPagina, mensagem.TamanhoPagina);
        }
    }

    private Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme> ObterAlarmes(ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao mensagem)
    {
        lock (trava)
            return TrabalhoExiste(mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao)
                ? Paginar(alarmes, a => Pertence(a.Identidade, a.IdentidadeSessao, mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao), mensagem.InicioPagina, mensagem.TamanhoPagina)
                : AvisosApontamentoAlarme.TrabalhoNaoEncontrado;
    }

    private Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido> ObterAlarmesResumidos(ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao mensagem)
    {
        lock (trava)
            return TrabalhoExiste(mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao)
                ? Paginar(alarmesResumidos, a => Pertence(a.Identidade, a.IdentidadeSessao, mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao), mensagem.InicioPagina, mensagem.TamanhoPagina)
                : AvisosApontamentoAlarmeResumido.TrabalhoNaoEncontrado;
    }

    private static PaginaResultado<T> Paginar<T>(IEnumerable<T> itens, Func<T, bool> pertence, int inicio, int tamanho) =>
        PaginaResultado<T>.Paginar(itens.Where(pertence).ToArray(), inicio, tamanho);

    private Result<PaginaResultado<TelemetriaContinuaGeometria>, int> ObterTelemetrias(ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao mensagem)
    {
        lock (trava)
        {
            if (!TrabalhoExiste(mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao))
                return (int)AvisosTelemetriaContinua.TrabalhoNaoEncontrado;
            var doTrabalho = telemetrias.Where(t => Pertence(t.IdentidadeSessao, mensagem.IdentidadeDispositivo, mensagem.IdentidadeTrabalhoPorAplicacao));
            return PaginaResultado<TelemetriaContinuaGeometria>.Paginar(doTrabalho.ToArray(), mensagem.InicioPagina, mensagem.TamanhoPagina);
        }
    }

    /// <summary>O planejamento de tipo <typeparamref name="T"/> guardado nos trabalhos, em JSON (UTF-8).</summary>
    private void RegistrarInformacao<T>()
    {
        bus.RegistrarTratador<ObterInformacaoSerializada<T>, Result<InformacaoSerializada, AvisosTrabalho>>(
            m => Task.FromResult(Serializar(m.Informacao)));
        bus.RegistrarTratador<ObterInformacaoTrabalho<T>, Result<T, AvisosTrabalho>>(
            m => Task.FromResult(Desserializar<T>(m.InformacaoSerializada)));
    }

    private static Result<InformacaoSerializada, AvisosTrabalho> Serializar<T>(T informacao)
    {
        try
        {
            return new InformacaoSerializada(JsonSerializer.SerializeToUtf8Bytes(informacao));
        }
        catch (NotSupportedException)
        {
            return AvisosTrabalho.InformacaoInvalida;
        }
    }

    private static Result<T, AvisosTrabalho> Desserializar<T>(InformacaoSerializada informacaoSerializada)
    {
        if (informacaoSerializada.Data.Length == 0)
            return AvisosTrabalho.NadaProcessado;
        try
        {
            var informacao = JsonSerializer.Deserialize<T>(informacaoSerializada.Data);
            return informacao is null ? AvisosTrabalho.InformacaoInvalida : new Result<T, AvisosTrabalho>(informacao);
        }
        catch (JsonException)
        {
            return AvisosTrabalho.InformacaoInvalida;
        }
    }

    private bool TrabalhoExiste(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidade) =>
        trabalhos.ContainsKey((identidadeDispositivo, identidade.IdentidadeTrabalho));

    private static bool Pertence(IdentidadeSessaoDeTrabalho sessao, IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidade) =>
        sessao.IdentidadeDispositivoAplicando.IdentidadeDispositivo == identidadeDispositivo
        && sessao.IdentidadeDispositivoAplicando.IdentidadeTipoAplicacao == identidade.IdentidadeTipoAplicacao
        && sessao.IdentidadeTrabalho == identidade.IdentidadeTrabalho;

    private static bool Pertence(IdentidadeApontamentoAlarme apontamento, IdentidadeSessaoDeTrabalho sessao, IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidade) =>
        apontamento.IdentidadeDispositivoAplicando.IdentidadeDispositivo == identidadeDispositivo
        && apontamento.IdentidadeDispositivoAplicando.IdentidadeTipoAplicacao == identidade.IdentidadeTipoAplicacao
        && sessao.IdentidadeTrabalho == identidade.IdentidadeTrabalho;
}
