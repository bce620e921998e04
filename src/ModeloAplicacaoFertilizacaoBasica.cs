/*
 * Opens the fertilizer controller's screens by pushing them onto the shared NavigationController.
 * Each public Task method builds the input for one presenter, pushes it and waits for that
 * presenter to finish. The tank, calibration and simulation methods pause the given controller
 * model first and resume it with Pausar(false) once the pushed screen returns, so the controller
 * stays paused for the whole screen session. The controller's Identidade decides how many products
 * are shown and whether the hydraulic or positional variant of a screen opens. The dose, alarm and
 * GPS screens are pushed without pausing.
 */
using PropertyChanged;
using System.ComponentModel;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

/// <summary>
/// The methods use the primary constructor parameters directly. Each Factory supplies one screen
/// type, and Create is called on every push rather than once.
/// </summary>
public class ModeloAplicacaoFertilizacaoBasica(
    NavigationController navigationController,
    Factory<PresenterBase<ModeloApresentacaoNavegarCarrossel, EntradaNavegarCarrossel, Void>> fabricaNavegacaoCarrossel,
    Factory<PresenterBase<ModeloApresentacaoDoseSensores, ModeloControladorFertil, Void>> fabricaDose,
    Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTipoControladorFertil, Void>> fabricaAlarme,
    Factory<PresenterBase<ModeloApresentacaoAbastecerTanque, EntradaAbastecerTanque, SaidaAbastecerTanque>> abastecerTanque,
    Factory<PresenterBase<ModeloApresentacaoTabelaCalibracao, EntradaTabelaCalibracao, Void>> fabricaTabela,
    Factory<PresenterBase<ModeloApresentacaoTesteCalibracao, ModeloControladorFertil, Void>> testeCalibracao,
    Factory<PresenterBase<ModeloApresentacaoCalibracaoHidraulico, IdentidadeTipoControladorFertil, Void>>
        calibracaoHidraulico,
    Factory<PresenterBase<ModeloApresentacaoCalibracaoPosicional, IdentidadeTipoControladorFertil, Void>>
        calibracaoPosicional,
    Factory<PresenterBase<ModeloApresentacaoTesteRpmMaximoPosicional, IdentidadeTipoControladorFertil, Void>>
        testeRpmMaximoPosicional,
    Factory<PresenterBase<ModeloApresentacaoTesteRpmMaximoHidraulico, IdentidadeTipoControladorFertil, Void>>
        testeRpmMaximoHidraulico,
    Factory<PresenterBase<ModeloApresentacaoTesteVolumeHidraulico, IdentidadeTipoControladorFertil, Void>>
        testeVolumeHidraulico,
    Factory<PresenterBase<ModeloApresentacaoTesteVolumePosicional, IdentidadeTipoControladorFertil, Void>>
        testeVolumePosicional,
    Factory<PresenterBase<ModeloApresentacaoSimulacaoPosicional, ModeloControladorFertil, Void>> fabricaApresentacaoSimulacaoPosicional,
    Factory<PresenterBase<ModeloApresentacaoSimulacaoHidraulico, ModeloControladorFertil, Void>> fabricaApresentacaoSimulacaoHidraulico,
    Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoInformacoesGps) :
    INotifyPropertyChanged
{
    // Groups identities into two families for calibration and simulation. TaskCalibracao maps each
    // Identidade to one of these values, and its carousel buttons branch on the result.
    private enum TipoControladorFertil
    {
        Hidraulico,
        Posicional
    }

    // Required by INotifyPropertyChanged; handlers receive this instance as sender through
    // OnPropertyChanged.
    public event PropertyChangedEventHandler PropertyChanged;

    // The attribute keeps the PropertyChanged library from warning about this method. The
    // null-conditional call makes raising the event with no subscribers a no-op.
    [SuppressPropertyChangedWarnings]
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }

    // Pushes the dose and sensors screen with the whole controller model and does not pause it, so
    // the controller keeps running while the screen is shown.
    public async Task TaskDose(ModeloControladorFertil modeloControlador)
    {
        await navigationController.PushAsync(fabricaDose.Create(), modeloControlador).WithSync();
    }

    // The alarm list takes only the controller type, not the model.
    public async Task TaskAlarme(IdentidadeTipoControladorFertil identidade)
    {
        await navigationController.PushAsync(fabricaAlarme.Create(), identidade).WithSync();
    }

    // Pauses the controller and gathers the names, capacities, alert values and current levels of
    // all three products into an EntradaAbastecerTanque. It then waits for the refill screen's
    // result, writes the levels back and resumes.
    public async Task TaskTanque(ModeloControladorFertil modeloControlador)
    {
        await modeloControlador.Pausar().WithSync();
        // Sets the number of products the refill screen handles. For example, DoseTotalComRatio
        // gives 2, Oryza gives 3, and any identity not listed falls back to 1. The data for all
        // three products is still built below, whatever this count is.
        var quantidadeProduto = modeloControlador.Identidade switch
        {
            IdentidadeTipoControladorFertil.FertilizanteLiquido or
                IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotal or
                IdentidadeTipoControladorFertil.FertilizanteGranuladoCentrifugo or
                IdentidadeTipoControladorFertil.FertilizanteEmPo or
                IdentidadeTipoControladorFertil.FertilizanteEmPoVenturi => 1,
            IdentidadeTipoControladorFertil.DoseTotalComRatio or
                IdentidadeTipoControladorFertil.MonitorDeCampoComRatio => 2,
            IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotalComRatio or
                IdentidadeTipoControladorFertil.Oryza => 3,
            _ => 1
        };
        
        // An unset product name falls back to the generic localized label for its slot.
        var nomeProdutoP1 = modeloControlador.ParametrosEditaveis.NomeProdutoP1 ?? StringsFertil.Produto1;
        var nomeProdutoP2 = modeloControlador.ParametrosEditaveis.NomeProdutoP2 ?? StringsFertil.Produto2;
        var nomeProdutoP3 = modeloControlador.ParametrosEditaveis.NomeProdutoP3 ?? StringsFertil.Produto3;
        
        // Tank capacities default to 1000 when unset.
        var tanqueP1 = modeloControlador.ParametrosEditaveis.TanqueP1 ?? 1000;
        var tanqueP2 = modeloControlador.ParametrosEditaveis.TanqueP2 ?? 1000;
        var tanqueP3 = modeloControlador.ParametrosEditaveis.TanqueP3 ?? 1000;
        
        // Alert percentages default to 10 when unset.
        var alertaTanqueP1 = modeloControlador.ParametrosEditaveis.PorcentagemNivelTanqueP1 ?? 10;
        var alertaTanqueP2 = modeloControlador.ParametrosEditaveis.PorcentagemNivelTanqueP2 ?? 10;
        var alertaTanqueP3 = modeloControlador.ParametrosEditaveis.PorcentagemNivelTanqueP3 ?? 10;
        // Current levels come from the live Indicadores, not from the editable parameters, and an
        // unknown level is sent as 0 so the screen always gets a number.
        var nivelTanqueP1 = modeloControlador.Indicadores.NivelTanqueP1 ?? 0;
        var nivelTanqueP2 = modeloControlador.Indicadores.NivelTanqueP2 ?? 0;
        var nivelTanqueP3 = modeloControlador.Indicadores.NivelTanqueP3 ?? 0;
        // Argument order matters: the count first, then names, capacities, alerts and levels, each
        // in P1, P2, P3 order.
        var entrada = new EntradaAbastecerTanque(
            quantidadeProduto, nomeProdutoP1, nomeProdutoP2, nomeProdutoP3, tanqueP1, tanqueP2, tanqueP3, alertaTanqueP1,
            alertaTanqueP2, alertaTanqueP3, nivelTanqueP1, nivelTanqueP2, nivelTanqueP3);
        
        // Waits until the refill screen closes and returns its SaidaAbastecerTanque.
        var saida = await navigationController.PushAsync(abastecerTanque.Create(), entrada).WithSync();
        // Passes each product's new level only if the screen reports that product as refilled, and
        // null otherwise. For example, AbasteceuP1 true and AbasteceuP2 false give (NivelTanqueP1,
        // null, ...).
        await modeloControlador.AbastecerTanque(saida.AbasteceuP1 ? saida.NivelTanqueP1 : null, saida.AbasteceuP2 ? saida.NivelTanqueP2 : null, saida.AbasteceuP3 ? saida.NivelTanqueP3 : null).WithSync();
        // Resumes only after the levels have been written, so the controller does not run between
        // the screen closing and the update.
        await modeloControlador.Pausar(false).WithSync();
    }

    // doseTeoricaP1 is required, while P2 and P3 default to null. All three doses are only
    // forwarded to the calibration table.
    public async Task TaskCalibracao(ModeloControladorFertil modeloControladorFertil,
        float doseTeoricaP1, float? doseTeoricaP2 = null, float? doseTeoricaP3 = null)
    {
        await modeloControladorFertil.Pausar().WithSync();
        // Liquid and ratio identities map to Posicional; granulated, powder, venturi and Oryza map
        // to Hidraulico, and any other identity defaults to Hidraulico. The value is computed once
        // and captured by the button lambdas below.
        var tipoControlador = modeloControladorFertil.Identidade switch
        {
            IdentidadeTipoControladorFertil.FertilizanteLiquido or
                IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotal or
                IdentidadeTipoControladorFertil.DoseTotalComRatio or
                IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotalComRatio => TipoControladorFertil.Posicional,
            IdentidadeTipoControladorFertil.FertilizanteGranuladoCentrifugo or
                IdentidadeTipoControladorFertil.FertilizanteEmPo or
                IdentidadeTipoControladorFertil.FertilizanteEmPoVenturi or
                IdentidadeTipoControladorFertil.Oryza => TipoControladorFertil.Hidraulico,
            _ => TipoControladorFertil.Hidraulico
        };

        // Each carousel item wraps a navigation lambda that runs when the item is selected, not
        // here, and captures tipoControlador and the model. All four buttons pass the same
        // trailing true.
        var botaoRpm = new ItemNavegarCarrossel("Rpm", async () =>
        {
            // Both defined enum values are handled explicitly, so the default arm is reached only
            // by a value outside the enum.
            await (tipoControlador switch
            {
                TipoControladorFertil.Posicional => navigationController
                    .PushAsync(testeRpmMaximoPosicional.Create(), modeloControladorFertil.Identidade),
                TipoControladorFertil.Hidraulico => navigationController.PushAsync(testeRpmMaximoHidraulico.Create(),
                    modeloControladorFertil.Identidade),
                _ => navigationController.PushAsync(testeRpmMaximoHidraulico.Create(),
                    modeloControladorFertil.Identidade)
            }).WithSync();
        }, "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/rpm.png",
            "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/rpmPressed.png", true);

        // Follows the rpm button's pattern and chooses between the hydraulic and positional
        // calibration screens.
        var botaoCalibracao = new ItemNavegarCarrossel(StringsFertil.TelaSelecaoMenuOperacaoCalibracaoTextoBotao,
            async () =>
            {
                await (tipoControlador switch
                {
                    TipoControladorFertil.Hidraulico => navigationController
                        .PushAsync(calibracaoHidraulico.Create(), modeloControladorFertil.Identidade),
                    TipoControladorFertil.Posicional => navigationController
                        .PushAsync(calibracaoPosicional.Create(), modeloControladorFertil.Identidade),
                    _ => navigationController.PushAsync(calibracaoHidraulico.Create(),
                        modeloControladorFertil.Identidade)
                }).WithSync();
            }, "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/calibracao.png",
            "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/calibracaoPressed.png", true);

        // Unlike the other buttons, this one passes a single "volume" image argument instead of a
        // normal and a pressed asset path.
        var botaoVolume = new ItemNavegarCarrossel(StringsFertil.TelaSelecaoMenuOperacaoCalibracaoVolume,
            async () =>
            {
                await (tipoControlador switch
                {
                    TipoControladorFertil.Hidraulico => navigationController
                        .PushAsync(testeVolumeHidraulico.Create(), modeloControladorFertil.Identidade),
                    TipoControladorFertil.Posicional => navigationController
                        .PushAsync(testeVolumePosicional.Create(), modeloControladorFertil.Identidade),
                    _ => navigationController.PushAsync(testeVolumeHidraulico.Create(),
                        modeloControladorFertil.Identidade)
                }).WithSync();
            }, "volume", true);

        // Builds the table input at click time, so VoltasCalibracaoP1 is read when the button is
        // pressed, not when the menu opens. Only the P1 turns value is sent, together with all
        // three theoretical doses.
        var botaoTabela = new ItemNavegarCarrossel(StringsFertil.Tabela, async () =>
        {
            var input = new EntradaTabelaCalibracao(modeloControladorFertil.Identidade,
                modeloControladorFertil.ParametrosEditaveis.VoltasCalibracaoP1,
                doseTeoricaP1, doseTeoricaP2, doseTeoricaP3);
            await navigationController.PushAsync(fabricaTabela.Create(), input).WithSync();
        }, "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/tabela.png",
            "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/tabelaPressed.png", true);

        // The list order is the carousel's item order. This await lasts until the carousel screen
        // itself closes, so the controller stays paused while the user moves between its
        // sub-screens.
        await navigationController.PushAsync(fabricaNavegacaoCarrossel.Create(),
            new EntradaNavegarCarrossel(StringsFertil.TelaSelecaoMenuOperacaoCalibracaoTitle,
            [
                botaoRpm,
                botaoCalibracao,
                botaoVolume,
                botaoTabela
            ])).WithSync();
        // Resumes once, after the whole calibration menu closes, not after each sub-screen.
        await modeloControladorFertil.Pausar(false).WithSync();
    }

    // Uses the same identity grouping as TaskCalibracao but passes the whole model to the
    // simulation screen. For example, FertilizanteLiquido opens the positional simulation and
    // FertilizanteEmPo opens the hydraulic one.
    public async Task TaskSimulacao(ModeloControladorFertil modeloControladorFertil)
    {
        await modeloControladorFertil.Pausar().WithSync();
        await (modeloControladorFertil.Identidade switch
        {
            IdentidadeTipoControladorFertil.FertilizanteLiquido or
                IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotal or
                IdentidadeTipoControladorFertil.DoseTotalComRatio or
                IdentidadeTipoControladorFertil.AplicacaoRatioDoseTotalComRatio => navigationController
                    .PushAsync(fabricaApresentacaoSimulacaoPosicional.Create(), modeloControladorFertil),
            IdentidadeTipoControladorFertil.FertilizanteGranuladoCentrifugo or
                IdentidadeTipoControladorFertil.FertilizanteEmPo or
                IdentidadeTipoControladorFertil.FertilizanteEmPoVenturi or
                IdentidadeTipoControladorFertil.Oryza => navigationController
                    .PushAsync(fabricaApresentacaoSimulacaoHidraulico.Create(), modeloControladorFertil),
            _ => navigationController.PushAsync(fabricaApresentacaoSimulacaoHidraulico.Create(),
                modeloControladorFertil)
        }).WithSync();
        await modeloControladorFertil.Pausar(false).WithSync();
    }

    public async Task TaskInformacaoGps()
    {
        // The GPS information screen takes no input, so PushAsync gets only the presenter, and no
        // controller is paused.
        await navigationController.PushAsync(fabricaApresentacaoInformacoesGps.Create()).WithSync();
    }
}
