// Substituto do serviço de trabalhos por aplicação do cadastro do terminal Solribex: obtém do armazenamento
// o trabalho por aplicação, criando-o (sem metas nem planejamento) na primeira vez.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.TrabalhosPorAplicacao;

public static class ServicoTrabalhoPorAplicacao
{
    public static async Task<Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>> ObterOuInicializar(
        Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao)
    {
        var obtido = await bus.Send(new ObterTrabalhoPorAplicacao(identidadeDispositivo, identidadeTrabalhoPorAplicacao)).ConfigureAwait(false);
        if (obtido.TryGetValue(out var trabalhoPorAplicacao, out var aviso))
            return trabalhoPorAplicacao;
        if (aviso != AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoNaoEncontrado)
            return aviso;

        var novo = new TrabalhoPorAplicacao(identidadeTrabalhoPorAplicacao);
        var avisoAdicao = await bus.Send(new AdicionarTrabalhoPorAplicacao(identidadeDispositivo, novo)).ConfigureAwait(false);
        if (avisoAdicao != AvisosTrabalhoPorAplicacao.Nenhum)
            return avisoAdicao;
        return novo;
    }
}
