/*
 * Tests the work report screen. It fills the terminal's storage with work sessions built from
 * pairs of indicator and value, opens the report, and compares two views. The default view shows
 * the last session, and the general view aggregates all sessions. Each test also checks the time
 * percentages as formatted strings. Sums, averages over the sessions that have an indicator, and
 * the 0.0% result when no times exist are checked with hand-computed numbers.
 */
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.FabricaIdentidadeIndicadorFertil;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class RelatorioTrabalhoTestes
{
    /// <summary>
    /// Builds a session for the fixed test device and work, numbered as given; only the listed
    /// indicator pairs go into its value collection.
    /// </summary>
    private static SessaoDeTrabalho Sessao(int numero, params (IdentidadeIndicador Indicador, float Valor)[] valores) =>
        new(new IdentidadeSessaoDeTrabalho(new IdentidadeDispositivoAplicando(TerminalDeTeste.Dispositivo, IdentidadeTipoAplicacao.Fertil),
                TerminalDeTeste.Trabalho, numero),
            new ColecaoValorIndicador(valores.Select(v => new ValorIndicador(v.Indicador, v.Valor)).ToArray()));

    /// <summary>
    /// The setup order is: configure, open the work so the device session points to it, store the
    /// sessions, then open the report without awaiting.
    /// </summary>
    private static async Task<ModeloApresentacaoRelatorioTrabalho> AbrirRelatorio(TerminalDeTeste terminal, params SessaoDeTrabalho[] sessoes)
    {
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        terminal.AbrirTrabalho();
        foreach (var sessao in sessoes)
            terminal.Armazenamento.AdicionarSessaoDeTrabalho(sessao);
        _ = terminal.Resolver<AplicativoFertilizacao>().RelatorioIndicadores();
        var relatorio = await terminal.EsperarTela<ModeloApresentacaoRelatorioTrabalho>();
        // The screen is pushed before its percentages are filled, so the test also waits for
        // non-empty text before reading values.
        await TerminalDeTeste.Esperar(() => relatorio.TrabalhadoPorcentagem != "");
        return relatorio;
    }

    private static (string, string, string) Porcentagens(ModeloApresentacaoRelatorioTrabalho relatorio) =>
        (relatorio.TrabalhadoPorcentagem, relatorio.EmTransladoPorcentagem, relatorio.ParadoPorcentagem);

    [Fact]
    public async Task Relatorio_mostra_a_ultima_sessao_e_o_geral_das_sessoes_com_as_porcentagens_dos_tempos()
    {
        using var terminal = new TerminalDeTeste();
        var relatorio = await AbrirRelatorio(terminal,
            Sessao(1, (TotalAplicadoP1, 100), (AreaTrabalhada, 4), (RendimentoTrabalhado, 2), (NivelTanqueP1, 500),
                (TempoTrabalhado, 60), (TempoTranslado, 20), (TempoImprodutivo, 20)),
            Sessao(2, (TotalAplicadoP1, 50), (AreaTrabalhada, 2), (RendimentoTrabalhado, 4), (NivelTanqueP1, 300),
                (TempoTrabalhado, 50), (TempoTranslado, 25), (TempoImprodutivo, 25)));

        Assert.Equal("Talhão 3", relatorio.NomeDoTrabalhoSelecionado);
        Assert.Equal(StringsFertil.ApresentacaoRelatorioSessaoAtual, relatorio.EscolhaGeral);
        // The default view is the last session, number 2, so the expected values are 50, 2 and 4;
        // its times 50/25/25 of 100 give 50%, 25% and 25%.
        Assert.Equal((50f, 2f, 4f), (relatorio.Indicadores.TotalAplicadoP1, relatorio.Indicadores.AreaTrabalhada, relatorio.Indicadores.RendimentoTrabalhado));
        Assert.Equal(("50.0%", "25.0%", "25.0%"), Porcentagens(relatorio));

        relatorio.EscolhaGeral = StringsFertil.ApresentacaoRelatorioGeral;

        var geral = relatorio.Indicadores;
        // Totals and times are summed: 100+50=150, 60+50=110, 20+25=45, 20+25=45; of 200 total
        // time that is 55%, 22.5% and 22.5%.
        Assert.Equal((150f, 110f, 45f, 45f), (geral.TotalAplicadoP1, geral.TempoTrabalhado, geral.TempoTranslado, geral.TempoImprodutivo));
        // The yield is averaged, (2+4)/2=3, while the area is summed to 6; the tank level 300 is
        // the last session's, not a sum.
        Assert.Equal((3f, 6f, 300f), (geral.RendimentoTrabalhado, geral.AreaTrabalhada, geral.NivelTanqueP1));
        Assert.Equal(("55.0%", "22.5%", "22.5%"), Porcentagens(relatorio));
    }

    [Fact]
    public async Task Geral_faz_a_media_dos_rendimentos_so_das_sessoes_que_os_tem_soma_a_area_e_sem_tempos_as_porcentagens_ficam_zero()
    {
        using var terminal = new TerminalDeTeste();
        var relatorio = await AbrirRelatorio(terminal,
            Sessao(1, (RendimentoTrabalhado, 2), (RendimentoOperacional, 6), (AreaTrabalhada, 4), (TotalAplicadoP2, 10)),
            Sessao(2, (TotalAplicadoP2, 5)),
            Sessao(3, (RendimentoTrabalhado, 4), (AreaTrabalhada, 8)));

        // The last session, 3, has no time indicators, so the percentages must read 0.0% instead
        // of failing on a zero total.
        Assert.Equal(("0.0%", "0.0%", "0.0%"), Porcentagens(relatorio));

        relatorio.EscolhaGeral = StringsFertil.ApresentacaoRelatorioGeral;

        var geral = relatorio.Indicadores;
        // The average counts only sessions having the indicator: (2+4)/2=3, not /3=2; operational
        // yield appears only in session 1, giving 6; the absent ones give 0.
        Assert.Equal((3f, 6f, 0f, 0f), (geral.RendimentoTrabalhado, geral.RendimentoOperacional, geral.RendimentoGerencial, geral.RendimentoGlobal));
        // The area is 4+8=12 and P2 is 10+5=15, with sessions lacking a value simply not adding to
        // it.
        Assert.Equal((12f, 15f), (geral.AreaTrabalhada, geral.TotalAplicadoP2));
        Assert.Equal(("0.0%", "0.0%", "0.0%"), Porcentagens(relatorio));
    }

    [Fact]
    public async Task Sem_trabalho_na_sessao_ou_com_trabalho_nao_guardado_avisa_e_volta()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        var aplicativo = terminal.Resolver<AplicativoFertilizacao>();

        // With no device session, the report shows a message and its task completes without a
        // screen; WaitAsync bounds the wait at 5 seconds.
        await aplicativo.RelatorioIndicadores().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(StringsFertil.IdentidadeDoTrabalhoInvalida, terminal.Mensagens.Exibidas.Single().Texto);

        // The session now points at work 7, but that work was never stored, which leads to the
        // second, concatenated message.
        terminal.Resolver<SessaoDoDispositivoCorrente>().Sessao = new SessaoDoDispositivo(new(TerminalDeTeste.Dispositivo), new(TerminalDeTeste.Trabalho));
        await aplicativo.RelatorioIndicadores().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(StringsFertil.SessoesDeTrabalhoNaoEncontradas + AvisosSessaoDeTrabalho.TrabalhoNaoEncontrado,
            terminal.Mensagens.Exibidas[1].Texto);
        Assert.Empty(terminal.Navegacao.Telas);
    }
}
