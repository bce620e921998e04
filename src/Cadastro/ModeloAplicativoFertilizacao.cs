/*
 * Presentation model for the fertilization application. When the base class reports a
 * configuration change, ConfiguracaoesAlterada reads the device's parameter collection and default
 * configuration. From these it fills the read-only parameters, the editable copy and the
 * configuration identity. It also maps that identity, through ObterIdentidadeTipoControladors, to
 * the controller types that the base exposes as IdentidadesTiposControlador.
 * ObterParametrosEditaveis converts the editable parameters back into a collection for the base
 * class to use. Property setters raise change notifications only when the value actually differs,
 * using the names held in the nested dp class.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioCapacidade.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Framework.Modelo;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;

/// <summary>
/// Application model bound to FabricaIdentidadeAplicativo.Fertilizacao, so the base class treats it
/// as the fertilization application from construction onward.
/// </summary>
public class ModeloAplicativoFertilizacao : ModeloAplicativoBase
{
    /// <summary>
    /// Backing field for Parametros, the values as loaded from the device; hidden from the debugger
    /// view like the other backing fields.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ParametrosAplicativoFertilizacao parametros;
    /// <summary>
    /// Backing field for ParametrosEditaveis, the values the user edits before they are turned back
    /// into a collection by ObterParametrosEditaveis.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ParametrosAplicativoFertilizacao parametrosEditaveis;
    /// <summary>
    /// Backing field for the configuration identity cast from the device's default configuration
    /// value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IdentidadeConfiguracaoAplicativoFertilizacao identidadeConfiguracaoAplicativoFertilizacao;

    public ModeloAplicativoFertilizacao(Bus bus, SynchronizationContext synchronizationContext)
        : base(bus, synchronizationContext)
    {
        IdentidadeAplicativo = FabricaIdentidadeAplicativo.Fertilizacao;
    }

    public ParametrosAplicativoFertilizacao Parametros { get => parametros; protected set
        {
            // The static Equals handles a null on either side, so assigning the same or an equal
            // value raises no PropertyChanged.
            if (Equals(parametros, value)) return;
            parametros = value;
            OnPropertyChanged(dp.Parametros);
        }
    }

    /// <summary>
    /// The setter is private, so only ConfiguracaoesAlterada replaces it; callers edit its contents
    /// instead.
    /// </summary>
    public ParametrosAplicativoFertilizacao ParametrosEditaveis { get => parametrosEditaveis; private set
        {
            if (Equals(parametrosEditaveis, value)) return;
            parametrosEditaveis = value;
            OnPropertyChanged(dp.ParametrosEditaveis);
        }
    }

    public IdentidadeConfiguracaoAplicativoFertilizacao IdentidadeConfiguracaoAplicativoFertilizacao { get => identidadeConfiguracaoAplicativoFertilizacao; private set
        {
            // Compared with ==, so reassigning the same identity is silent and a change always
            // notifies.
            if (identidadeConfiguracaoAplicativoFertilizacao == value) return;
            identidadeConfiguracaoAplicativoFertilizacao = value;
            OnPropertyChanged(dp.IdentidadeConfiguracaoAplicativoFertilizacao);
        }
    }

    /// <summary>
    /// Maps each configuration, with and without navigation, to its fertil controller type; the
    /// Navegacao variants add the standard navigation controller. For example, Produto2Navegacao
    /// gives Fertilizacao3 plus Padrao, which returns two types with fertil first. Plain Produto2
    /// returns only the fertil type.
    /// </summary>
    public static IdentidadeTipoControlador[] ObterIdentidadeTipoControladors(IdentidadeConfiguracaoAplicativoFertilizacao id)
    {
        IdentidadeTipoControladorFertil? identidadeTipoControladorFertil = null;
        IdentidadeTipoControladorNavegacao? identidadeTipoControladorNavegacao = null;
        switch (id)
        {
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto3:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao0;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto3Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao0;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto2:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao3;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto2Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao3;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto1:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao1;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Produto1Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao1;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Granulado2Teste:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao4;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Granulado2TesteNavegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao4;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste1:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao2;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste1Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao2;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste2:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao5;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste2Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao5;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste3:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao7;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Teste3Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao7;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.FertilizacaoNH3:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao8;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.FertilizacaoNH3Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao8;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Fertilizacao2:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao6;
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Fertilizacao2Navegacao:
                identidadeTipoControladorFertil = IdentidadeTipoControladorFertil.Fertilizacao6;
                identidadeTipoControladorNavegacao = IdentidadeTipoControladorNavegacao.Padrao;
                break;
        }
        // Identities not listed in the switch leave the fertil type null; this check reports that
        // case before .Value would be read.
        Verify.Operation(identidadeTipoControladorFertil.HasValue, "Tipo de Controlador Fertilizacao não identificado para a configuração do aplicativo.");
        var identidadeTipoControlador = ServicoTipoControladorFertil.TipoControlador(identidadeTipoControladorFertil.Value);
        // With no navigation type the array has one element; otherwise the navigation type follows
        // the fertil one, so index 0 is always the fertil controller.
        if (!identidadeTipoControladorNavegacao.HasValue)
            return [identidadeTipoControlador];
        return [identidadeTipoControlador, ServicoTipoControladorNavegacao.TipoControlador(identidadeTipoControladorNavegacao.Value)];
    }

    protected override Task ConfiguracaoesAlterada(CancellationToken cancellationToken)
    {
        // Without a device there is nothing to read, so all properties keep their previous values.
        if (DispositivoAplicativo is null)
            return Task.CompletedTask;
        // Parametros and ParametrosEditaveis each take the result of their own call on the same
        // collection, rather than sharing one result.
        Parametros = ServicoAplicativoFertilizacao.ObterFertilizacao(DispositivoAplicativo.ColecaoParametros);
        ParametrosEditaveis = ServicoAplicativoFertilizacao.ObterFertilizacao(DispositivoAplicativo.ColecaoParametros);
        // The default configuration value is cast directly to the enum, so it must hold one of its
        // members for the mapping below to find a controller.
        IdentidadeConfiguracaoAplicativoFertilizacao = (IdentidadeConfiguracaoAplicativoFertilizacao)DispositivoAplicativo.ConfiguracaoPadrao.Valor;
        // Runs after the identity is set, because the mapping reads the property just assigned.
        IdentidadesTiposControlador = ObterIdentidadeTipoControladors(IdentidadeConfiguracaoAplicativoFertilizacao);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Property names gathered as constants via nameof, so renaming a property keeps its
    /// notifications in step.
    /// </summary>
    private static class dp
    {
        public const string Parametros = nameof(ModeloAplicativoFertilizacao.Parametros);
        public const string ParametrosEditaveis = nameof(ModeloAplicativoFertilizacao.ParametrosEditaveis);
        public const string IdentidadeConfiguracaoAplicativoFertilizacao = nameof(ModeloAplicativoFertilizacao.IdentidadeConfiguracaoAplicativoFertilizacao);
    }

    /// <summary>
    /// Builds the collection from the edited values, not from Parametros, so unsaved edits are what
    /// the base receives.
    /// </summary>
    protected override ColecaoParametroAplicativo ObterParametrosEditaveis()
    {
        return ServicoAplicativoFertilizacao.ObterColecao(ParametrosEditaveis);
    }
}
