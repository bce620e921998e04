/*
 * Exercises the fertilization alarm report screen against a test terminal: alarms are stored
 * through the terminal's storage, the report is opened from the fertilization app, and assertions
 * read back its pages, filters, sort order and warnings. Shared helpers store a fixed set of
 * twelve alarms whose minute equals their index, open the report and wait until it settles on the
 * general view, and pull out the minute column, so expected pages can be written as lists of
 * minutes. The report reloads on the screen context, so checks that can race with a reload go
 * through polling waits.
 */
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Modelo.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class ListaDeAlarmesTestes
{
    private const string Motor = "Motor travado";
    private const string Tanque = "Tanque vazio";

    /// <summary>
    /// Guarda 12 alarmes, um por minuto a partir das 08:00: o i-ésimo é "Motor travado" se i for múltiplo de 3
    /// (senão "Tanque vazio"), da sessão 1 até o 6.º e da sessão 2 depois, resumidos o 1, o 5 e o 9.
    /// </summary>
    private static async Task GuardarDozeAlarmes(TerminalDeTeste terminal)
    {
        for (var i = 0; i < 12; i++)
        {
            // Worked example: i = 9 gives Motor (9 is a multiple of 3), minute 9 and session 2 (9
            // ≥ 7), and goes through the summarized path below; i = 4 gives Tanque in session 1,
            // stored as a full alarm.
            var (identidade, sessao) = Apontamento(i % 3 == 0 ? Motor : Tanque, new DateTime(2024, 3, 5, 8, i, 0), i < 7 ? 1 : 2);
            if (i is 1 or 5 or 9)
                await terminal.Armazenamento.AdicionarApontamentoAlarmeResumido(new ApontamentoAlarmeResumido(identidade, sessao));
            else
                await terminal.Armazenamento.AdicionarApontamentoAlarme(new ApontamentoAlarme(identidade, sessao));
        }
    }

    private static (IdentidadeApontamentoAlarme, IdentidadeSessaoDeTrabalho) Apontamento(string nome, DateTime quando, int sessao,
        IdentidadeTipoAplicacao aplicacao = IdentidadeTipoAplicacao.Fertil)
    {
        // The same device-and-application pair feeds both the alarm identity and the session
        // identity, always on the terminal's fixed work; passing a type other than Fertil builds
        // an alarm that the Fertil report must leave out.
        var aplicando = new IdentidadeDispositivoAplicando(TerminalDeTeste.Dispositivo, aplicacao);
        return (new IdentidadeApontamentoAlarme(new IdentidadeAlarme(aplicacao, nome), new DataHora(quando), aplicando),
            new IdentidadeSessaoDeTrabalho(aplicando, TerminalDeTeste.Trabalho, sessao));
    }

    private static async Task<ModeloApresentacaoListaDeAlarmes> AbrirRelatorio(TerminalDeTeste terminal)
    {
        // The report task is discarded rather than awaited, so the test can keep driving the
        // screen while it is open.
        _ = terminal.Resolver<AplicativoFertilizacao>().RelatorioAlarmes();
        var lista = await terminal.EsperarTela<ModeloApresentacaoListaDeAlarmes>();
        // Waiting for the general choice keeps assertions off a half-loaded screen; when the
        // device session has no work at all the screen stays on the current-session choice (second
        // test), so this helper only suits cases with a work in the session.
        await TerminalDeTeste.Esperar(() => lista.EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral);
        return lista;
    }

    /// <summary>Espera a página recarregada (5 alarmes) começar pelo alarme dado; a carga roda no contexto da tela.</summary>
    private static Task EsperarNoTopo(ModeloApresentacaoListaDeAlarmes lista, string nome) =>
        TerminalDeTeste.Esperar(() =>
        {
            // The page is replaced on the screen context while this predicate runs on the test
            // side, so it can shrink between the Count check and the indexer; that exception just
            // means the reload has not finished.
            try
            {
                return lista.PaginacaoAlarmes.Count == 5 && lista.PaginacaoAlarmes[0].Name == nome;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        });

    /// <summary>O minuto de cada alarme da página: o alarme i guardado é das 08:i.</summary>
    private static string[] Minutos(ModeloApresentacaoListaDeAlarmes lista) => lista.PaginacaoAlarmes.Select(a => a.Time[3..5]).ToArray();

    [Fact]
    public async Task Relatorio_pagina_de_5_em_5_filtra_por_tipo_e_mostra_a_sessao_atual()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_2_Pulverizadores);
        terminal.AbrirTrabalho();
        await GuardarDozeAlarmes(terminal);

        var lista = await AbrirRelatorio(terminal);

        // '---' heads the type filter, then each stored name once, although Motor is stored four
        // times and Tanque eight.
        Assert.Equal(["---", Motor, Tanque], lista.TiposDeAlarme);
        // Twelve alarms at five per page give three pages (5, 5, 2), starting on page 1.
        Assert.Equal((1, 3), (lista.CurrentPage, lista.TotalPages));
        // Newest first: the first page holds minutes 11 down to 7.
        Assert.Equal(["11", "10", "09", "08", "07"], Minutos(lista));
        // Index 2 is minute 9, the summarized Motor alarm, so the row carries the date, the full
        // time and the summarized flag.
        var resumido = lista.PaginacaoAlarmes[2];
        Assert.Equal((Motor, "05/03/2024", "08:09:00", true), (resumido.Name, resumido.Date, resumido.Time, resumido.Resumido));

        await ((SynchronizedCommand)lista.ComandoNextPage).ExecuteAsync();
        Assert.Equal(["06", "05", "04", "03", "02"], Minutos(lista));
        await ((SynchronizedCommand)lista.ComandoLastPage).ExecuteAsync();
        // Next on the last page does not wrap: it stays on page 3, whose two rows are minutes 1
        // and 0.
        await ((SynchronizedCommand)lista.ComandoNextPage).ExecuteAsync();
        Assert.Equal(3, lista.CurrentPage);
        Assert.Equal(["01", "00"], Minutos(lista));
        await ((SynchronizedCommand)lista.ComandoFirstPage).ExecuteAsync();
        // Likewise Previous on page 1 stays on page 1.
        await ((SynchronizedCommand)lista.ComandoPreviousPage).ExecuteAsync();
        Assert.Equal((1, "11"), (lista.CurrentPage, Minutos(lista)[0]));

        // The filter applies as soon as it is assigned: Tanque keeps the eight indexes not
        // divisible by 3, which is two pages, the first being 11, 10, 8, 7, 5.
        lista.TipoDeAlarmeSelecionado = Tanque;
        Assert.Equal(2, lista.TotalPages);
        Assert.Equal(["11", "10", "08", "07", "05"], Minutos(lista));

        // The current session here is session 2 (indexes 7 to 11); with the Tanque filter still
        // set only 7, 8, 10 and 11 remain, on one page.
        lista.EscolhaGeral = StringsFertil.ApresentacaoRelatorioSessaoAtual;
        Assert.Equal(1, lista.TotalPages);
        Assert.Equal(["11", "10", "08", "07"], Minutos(lista));
        // '---' clears the type filter but the session choice stays, so minute 9 (Motor) comes
        // back.
        lista.TipoDeAlarmeSelecionado = "---";
        Assert.Equal(["11", "10", "09", "08", "07"], Minutos(lista));
    }

    [Fact]
    public async Task Sem_trabalho_ou_com_trabalho_nao_guardado_avisa_sem_alarmes_diz_que_nenhum_foi_gerado()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);

        // No work has been opened, so the screen reports an invalid work identity once and keeps
        // the current-session choice without setting the no-alarm flag.
        _ = terminal.Resolver<AplicativoFertilizacao>().RelatorioAlarmes();
        var semTrabalho = await terminal.EsperarTela<ModeloApresentacaoListaDeAlarmes>();
        await TerminalDeTeste.Esperar(() => terminal.Mensagens.Exibidas.Count == 1);
        Assert.Equal(new MensagemExibida(StringsFertil.IdentidadeDoTrabalhoInvalida, StringsFertil.Erro, EventLevel.Error), terminal.Mensagens.Exibidas[0]);
        Assert.Equal((StringsFertil.ApresentacaoRelatorioSessaoAtual, false), (semTrabalho.EscolhaGeral, semTrabalho.NenhumAlarmeGerado));
        // Popping with Void closes this screen so the next open starts fresh.
        await terminal.Navegacao.PopAsync(semTrabalho, Void.Value);

        // Points the current device session at the terminal's work without opening it, so the
        // report finds no stored work and shows a second, different error.
        terminal.Resolver<SessaoDoDispositivoCorrente>().Sessao = new SessaoDoDispositivo(new(TerminalDeTeste.Dispositivo), new(TerminalDeTeste.Trabalho));
        var naoGuardado = await AbrirRelatorio(terminal);
        Assert.Equal(new MensagemExibida(AvisosApontamentoAlarme.TrabalhoNaoEncontrado.ToString(), StringsFertil.Erro, EventLevel.Error), terminal.Mensagens.Exibidas[1]);
        await terminal.Navegacao.PopAsync(naoGuardado, Void.Value);

        // With the work opened but no alarm stored, the empty flag is raised and the pager still
        // reports one page, not zero.
        terminal.AbrirTrabalho();
        var vazia = await AbrirRelatorio(terminal);
        Assert.True(vazia.NenhumAlarmeGerado);
        Assert.Equal(1, vazia.TotalPages);
    }

    [Fact]
    public async Task Ordena_pela_coluna_escolhida_a_lista_geral_e_a_da_sessao_atual()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        terminal.AbrirTrabalho();
        await GuardarDozeAlarmes(terminal);
        var lista = await AbrirRelatorio(terminal);

        // Assigning a column name sorts by it; the first assignment sorts Name ascending and equal
        // names keep newest-first order: Motor at minutes 9, 6, 3, 0, then the newest Tanque at
        // 11.
        lista.SortColumnName = nameof(AlarmData.Name);

        Assert.Equal([Motor, Motor, Motor, Motor, Tanque], lista.PaginacaoAlarmes.Select(a => a.Name));
        Assert.Equal(["09", "06", "03", "00", "11"], Minutos(lista));

        // Assigning the same column again reverses the order, so Tanque rows come first.
        lista.SortColumnName = nameof(AlarmData.Name);
        Assert.Equal([Tanque, Tanque, Tanque, Tanque, Tanque], lista.PaginacaoAlarmes.Select(a => a.Name));

        lista.EscolhaGeral = StringsFertil.ApresentacaoRelatorioSessaoAtual;
        // After the switch to the current session (indexes 7 to 11), assigning Name once more puts
        // its only Motor, minute 9, first, then the Tanque rows newest first.
        lista.SortColumnName = nameof(AlarmData.Name);
        Assert.Equal(["09", "11", "10", "08", "07"], Minutos(lista));
    }

    [Fact]
    public async Task Alarme_novo_do_Fertil_aparece_no_topo_o_de_outra_aplicacao_nao()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        terminal.AbrirTrabalho();
        await GuardarDozeAlarmes(terminal);
        var lista = await AbrirRelatorio(terminal);

        // An alarm stored after the screen opened reaches the open report without reopening it;
        // 09:00 is newer than every stored alarm, so it lands on top.
        var (identidade, sessao) = Apontamento("Seção aberta", new DateTime(2024, 3, 5, 9, 0, 0), 2);
        await terminal.Armazenamento.AdicionarApontamentoAlarme(new ApontamentoAlarme(identidade, sessao));
        await EsperarNoTopo(lista, "Seção aberta");
        // Thirteen alarms still fit in three pages (5, 5, 3), and it was stored as a full alarm,
        // so the summarized flag is false.
        Assert.Equal((3, "09:00:00", false), (lista.TotalPages, lista.PaginacaoAlarmes[0].Time, lista.PaginacaoAlarmes[0].Resumido));
        Assert.Contains("Seção aberta", lista.TiposDeAlarme);

        (identidade, sessao) = Apontamento("Antena sem sinal", new DateTime(2024, 3, 5, 9, 1, 0), 2, IdentidadeTipoAplicacao.Veiculo);
        // The alarm being added here belongs to the vehicle application and must not appear,
        // although it is newer than 09:00.
        await terminal.Armazenamento.AdicionarApontamentoAlarme(new ApontamentoAlarme(identidade, sessao));
        (identidade, sessao) = Apontamento("Sobrecarga", new DateTime(2024, 3, 5, 9, 2, 0), 1);
        await terminal.Armazenamento.AdicionarApontamentoAlarmeResumido(new ApontamentoAlarmeResumido(identidade, sessao));
        // Waiting for Sobrecarga also shows the vehicle alarm at 09:01 was skipped: the top three
        // are Sobrecarga, Seção aberta, then Tanque at minute 11.
        await EsperarNoTopo(lista, "Sobrecarga");
        Assert.Equal(["Sobrecarga", "Seção aberta", Tanque], lista.PaginacaoAlarmes.Take(3).Select(a => a.Name));
        Assert.True(lista.PaginacaoAlarmes[0].Resumido);

        // Sobrecarga is in session 1, so the current-session view (session 2) drops it and starts
        // with Seção aberta, followed by indexes 11, 10, 9 and 8.
        lista.EscolhaGeral = StringsFertil.ApresentacaoRelatorioSessaoAtual;
        Assert.Equal(["Seção aberta", Tanque, Tanque, Motor, Tanque], lista.PaginacaoAlarmes.Select(a => a.Name));
        // No current-session alarm has that name, so the empty flag is raised.
        lista.TipoDeAlarmeSelecionado = "Sobrecarga";
        Assert.True(lista.NenhumAlarmeGerado);
    }
}
