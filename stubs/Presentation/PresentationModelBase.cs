// Substituto da base dos modelos de apresentação do framework Solribex (Solribex.Presentation.View):
// o que as views do terminal ligam (notificação de propriedades) e o ciclo de vida que a navegação roda.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Solribex.Presentation.View;

public abstract class PresentationModelBase<TEntrada, TSaida> : INotifyPropertyChanged, IDisposable
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected virtual Task OnRunStarting(TEntrada input) => Task.CompletedTask;

    internal Task Iniciar(TEntrada input) => OnRunStarting(input);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
