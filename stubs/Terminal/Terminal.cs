// Substituto do terminal Solribex, o programa que carrega este aplicativo: junta num só contêiner os serviços do
// framework, os módulos de fora (telas, modelos de controlador, substitutos do armazenamento, do mapa 3D e do
// dispositivo) e os módulos que lhe são dados, como o registro do aplicativo Fertil.
using Autofac;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Mapa;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Cadastro.Armazenamento;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Apresentacao.Terminal;

/// <summary>Os módulos de fora que o terminal registra ao lado dos aplicativos.</summary>
public sealed class ModulosTerminalContainerRegistration() : ImmutableContainerBuilder(GetRegistrations())
{
    static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        yield return CreateSingleton<Bus>();
        yield return CreateSingleton<MessageDialog>();
        yield return CreateSingleton<NavigationController>();
        yield return CreateSingleton<SynchronizationContext>();
        yield return CreateSingleton<OpenShapeFileDialog>();
        yield return CreateSingleton<ArmazenamentoTerminal>();
        yield return CreateSingleton<ServicoMapa3D>();
        yield return CreateSingleton<SessaoDoDispositivoCorrente>();
        yield return CreateSingleton<TratadorObterModeloControladorFertil>();

        yield return CreateSingleton<ControladorFertilProduto1Posicional>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto2Posicional>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto3Posicional>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto1PosicionalZalrevia>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto1Hidraulico>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto2Hidraulico>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto3Hidraulico>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilProduto1HidraulicoZalrevia>().WithAbstractions();
        yield return CreateSingleton<ControladorFertilIsobus>().WithAbstractions();
        yield return CreateSingleton<ControladorVeiculoGuia>().WithAbstractions();

        yield return CreateTransient<ModeloApresentacaoNavegarCarrossel>();
        yield return CreateTransient<ModeloApresentacaoNavegarConfiguracao>();
        yield return CreateTransient<ModeloApresentacaoNavegarRelatorio>();
        yield return CreateTransient<ModeloApresentacaoInformacoesGps>();
        yield return CreateTransient<ModeloApresentacaoDeslocamentoLateral>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoSecao>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoGeralVeiculoGuia>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>();
        yield return CreateTransient<ModeloApresentacaoAbastecerTanque>();
        yield return CreateTransient<ModeloApresentacaoTabelaCalibracao>();
        yield return CreateTransient<ModeloApresentacaoTesteCalibracao>();
        yield return CreateTransient<ModeloApresentacaoCalibracaoHidraulico>();
        yield return CreateTransient<ModeloApresentacaoCalibracaoPosicional>();
        yield return CreateTransient<ModeloApresentacaoTesteRpmMaximoPosicional>();
        yield return CreateTransient<ModeloApresentacaoTesteRpmMaximoHidraulico>();
        yield return CreateTransient<ModeloApresentacaoTesteVolumeHidraulico>();
        yield return CreateTransient<ModeloApresentacaoTesteVolumePosicional>();
        yield return CreateTransient<ModeloApresentacaoSimulacaoPosicional>();
        yield return CreateTransient<ModeloApresentacaoSimulacaoHidraulico>();
        yield return CreateTransient<ModeloApresentacaoCapacidadeTanque>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoControlador>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoMotorHidraulicoAvancado>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoMotorPosicionalAvancado>();
    }
}

public static class Terminal
{
    /// <summary>Monta o contêiner do terminal com os módulos de fora e os aplicativos dados.</summary>
    public static IContainer Montar(params ImmutableContainerBuilder[] aplicativos)
    {
        var builder = new ContainerBuilder();
        builder.RegisterGeneric(typeof(FabricaContainer<>)).As(typeof(Factory<>));
        builder.RegisterGeneric(typeof(PresenterBase<,,>));
        new ModulosTerminalContainerRegistration().Registrar(builder);
        foreach (var aplicativo in aplicativos)
            aplicativo.Registrar(builder);

        var container = builder.Build();
        // Os substitutos respondem pelo barramento desde a partida do terminal.
        container.Resolve<ArmazenamentoTerminal>();
        container.Resolve<ServicoMapa3D>();
        container.Resolve<TratadorObterModeloControladorFertil>();
        return container;
    }
}
