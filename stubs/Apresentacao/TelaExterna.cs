// Substituto das telas de outros módulos do terminal Solribex que este aplicativo empilha: cada uma guarda a
// entrada recebida e fica aberta até o terminal (a sua view) a fechar com a saída do operador.
using Solribex.Presentation.View;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao;

public abstract class TelaExterna<TEntrada, TSaida> : PresentationModelBase<TEntrada, TSaida>
{
    public TEntrada Entrada { get; private set; } = default!;

    protected override Task OnRunStarting(TEntrada input)
    {
        Entrada = input;
        return Task.CompletedTask;
    }
}
