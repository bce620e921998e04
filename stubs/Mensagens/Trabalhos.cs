// Substituto das mensagens de trabalhos do terminal Solribex: o trabalho, a sua consulta, e a serialização
// das informações de planejamento guardadas com ele.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    public sealed record IdentidadeTrabalho(int Valor = 0);

    public sealed record Trabalho(IdentidadeTrabalho Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos
{
    public enum AvisosTrabalho
    {
        Nenhum,
        NadaProcessado,
        TrabalhoNaoEncontrado,
        InformacaoInvalida
    }

    public sealed class ObterTrabalho(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalho identidadeTrabalho)
        : IMensagem<Result<Trabalho, AvisosTrabalho>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalho IdentidadeTrabalho { get; } = identidadeTrabalho;
    }

    /// <summary>Serializa uma informação para guardá-la num trabalho.</summary>
    public sealed class ObterInformacaoSerializada<T>(IdentidadeDispositivo identidadeDispositivo, T informacao)
        : IMensagem<Result<InformacaoSerializada, AvisosTrabalho>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public T Informacao { get; } = informacao;
    }

    /// <summary>Lê a informação guardada num trabalho.</summary>
    public sealed class ObterInformacaoTrabalho<T>(IdentidadeDispositivo identidadeDispositivo, InformacaoSerializada informacaoSerializada)
        : IMensagem<Result<T, AvisosTrabalho>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public InformacaoSerializada InformacaoSerializada { get; } = informacaoSerializada;
    }
}
