// Substituto das mensagens de trabalho por aplicação do terminal Solribex: o que um tipo de aplicação
// guarda num trabalho (metas de sensores e de indicadores, informação de planejamento), suas consultas e alterações.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados
{
    using Solribex.Framework.Modelo.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public sealed record IdentidadeTrabalhoPorAplicacao(IdentidadeTrabalho IdentidadeTrabalho, IdentidadeTipoAplicacao IdentidadeTipoAplicacao);

    public sealed class TrabalhoPorAplicacao
    {
        public TrabalhoPorAplicacao(IdentidadeTrabalhoPorAplicacao identidade)
            : this(identidade, new ColecaoMetaSensor([]), new ColecaoMetaIndicador([]), new InformacaoSerializada([]))
        {
        }

        private TrabalhoPorAplicacao(IdentidadeTrabalhoPorAplicacao identidade, ColecaoMetaSensor colecaoMetaSensor,
            ColecaoMetaIndicador colecaoMetaIndicador, InformacaoSerializada informacaoPlanejamento)
        {
            Identidade = identidade;
            ColecaoMetaSensor = colecaoMetaSensor;
            ColecaoMetaIndicador = colecaoMetaIndicador;
            InformacaoPlanejamento = informacaoPlanejamento;
        }

        public IdentidadeTrabalhoPorAplicacao Identidade { get; }

        public ColecaoMetaSensor ColecaoMetaSensor { get; private set; }

        public ColecaoMetaIndicador ColecaoMetaIndicador { get; private set; }

        public InformacaoSerializada InformacaoPlanejamento { get; set; }

        /// <summary>Troca as metas dos sensores dados, mantendo as dos outros.</summary>
        public void SubstituirMeta(ValorMetaSensor[] metas) =>
            ColecaoMetaSensor = new ColecaoMetaSensor(ColecaoMetaSensor.ListaMetas
                .Where(m => metas.All(n => n.IdentidadeSensor != m.IdentidadeSensor))
                .Concat(metas)
                .ToArray());

        /// <summary>Troca as metas dos indicadores dados, mantendo as dos outros.</summary>
        public void SubstituirMeta(ValorMetaIndicador[] metas) =>
            ColecaoMetaIndicador = new ColecaoMetaIndicador(ColecaoMetaIndicador.ListaMetas
                .Where(m => metas.All(n => n.IdentidadeIndicador != m.IdentidadeIndicador))
                .Concat(metas)
                .ToArray());

        /// <summary>Cópia independente (as metas são mutáveis), para o armazenamento não compartilhar instâncias.</summary>
        internal TrabalhoPorAplicacao Copiar() =>
            new(Identidade,
                new ColecaoMetaSensor(ColecaoMetaSensor.ListaMetas
                    .Select(m => m with { Meta = new MetaSensor { Media = m.Meta.Media, Maximo = m.Meta.Maximo, Minimo = m.Meta.Minimo } })
                    .ToArray()),
                new ColecaoMetaIndicador(ColecaoMetaIndicador.ListaMetas
                    .Select(m => m with { Meta = new MetaIndicador { Maximo = m.Meta.Maximo } })
                    .ToArray()),
                InformacaoPlanejamento);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao
{
    public enum AvisosTrabalhoPorAplicacao
    {
        Nenhum,
        TrabalhoNaoEncontrado,
        TrabalhoPorAplicacaoNaoEncontrado,
        TrabalhoPorAplicacaoJaExiste
    }

    public sealed class ObterTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao)
        : IMensagem<Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;
    }

    public sealed class AdicionarTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, TrabalhoPorAplicacao trabalhoPorAplicacao)
        : IMensagem<AvisosTrabalhoPorAplicacao>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public TrabalhoPorAplicacao TrabalhoPorAplicacao { get; } = trabalhoPorAplicacao;
    }

    public sealed class AlterarTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, TrabalhoPorAplicacao trabalhoPorAplicacao)
        : IMensagem<AvisosTrabalhoPorAplicacao>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public TrabalhoPorAplicacao TrabalhoPorAplicacao { get; } = trabalhoPorAplicacao;
    }
}
