/*
 * Generic base for fertilization configuration screens, typed to a fertil controller model and a
 * navigation controller model. The constructor passes both to ModeloConfiguracaoBase and keeps
 * typed references to them. Each dose property, when it changes, sends all three current doses to
 * the fertil controller through TrocarComando, and then raises PropertyChanged.
 */
using System.Diagnostics;
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioCapacidade.Configuracoes;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;

/// <summary>
/// The type parameters keep ModeloControlador and ModeloControladorNavegacao strongly typed for
/// subclasses, while the base receives them through its own parameters.
/// </summary>
public abstract class ModeloConfiguracaoFertilizacao<TControlador, TNavegacao> : ModeloConfiguracaoBase<ModeloAplicativoFertilizacao>
    where TControlador : ModeloControladorFertil
    where TNavegacao : ModeloControladorNavegacao
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float doseProduto1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float doseProduto2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float doseProduto3;

    protected ModeloConfiguracaoFertilizacao(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController, IdentidadeConfiguracaoAplicativo identidadeConfiguracaoAplicativo, ModeloAplicativoFertilizacao modeloAplicativo, TControlador modeloControlador, TNavegacao modeloControladorNavegacao) 
        : base(bus, messageDialog, synchronizationContext, navigationController, identidadeConfiguracaoAplicativo, modeloAplicativo, modeloControlador, modeloControladorNavegacao, null, null)
    {
        // Stored again here so the typed versions are available without a cast.
        ModeloControlador = modeloControlador;
        ModeloControladorNavegacao = modeloControladorNavegacao;
    }

    public TControlador ModeloControlador { get; }
    public TNavegacao ModeloControladorNavegacao { get; }

    public float DoseProduto1 { get => doseProduto1; set
        {
            // Exact float comparison: only a bit-identical value is skipped, and any other value
            // resends the command.
            if (doseProduto1 == value) return;
            doseProduto1 = value;
            // The controller is commanded before listeners are notified, so handlers of
            // PropertyChanged see a command already sent.
            OnDoseProduto1Changed();
            OnPropertyChanged(nameof(DoseProduto1));
        }
    }

    public float DoseProduto2 { get => doseProduto2; set
        {
            if (doseProduto2 == value) return;
            doseProduto2 = value;
            OnDoseProduto2Changed();
            OnPropertyChanged(nameof(DoseProduto2));
        }
    }

    public float DoseProduto3 { get => doseProduto3; set
        {
            if (doseProduto3 == value) return;
            doseProduto3 = value;
            OnDoseProduto3Changed();
            OnPropertyChanged(nameof(DoseProduto3));
        }
    }

    private void OnDoseProduto1Changed()
    {
        // All three doses go together, so changing one resends the other two. For example, with
        // doses 100, 0 and 50, setting DoseProduto2 to 150 calls TrocarComando(100, 150, 50,
        // false).
        ModeloControlador.TrocarComando(DoseProduto1, DoseProduto2, DoseProduto3, false);
    }

    private void OnDoseProduto2Changed()
    {
        // Same call as for dose 1; the field is already updated, so the new value is included.
        ModeloControlador.TrocarComando(DoseProduto1, DoseProduto2, DoseProduto3, false);
    }

    private void OnDoseProduto3Changed()
    {
        // Same call again, with the new third dose in place.
        ModeloControlador.TrocarComando(DoseProduto1, DoseProduto2, DoseProduto3, false);
    }
}
