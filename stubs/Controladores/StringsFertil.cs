// Substituto dos textos (recursos) do módulo Fertil do terminal Solribex.
namespace Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;

public static class StringsFertil
{
    public static string ApresentacaoRelatorioGeral => "Geral";
    public static string ApresentacaoRelatorioSessaoAtual => "Sessão atual";
    public static string Atencao => "Atenção";
    public static string BotaoNavegacaoConfiguracaoVeiculo => "Veículo";
    public static string ConfiguracoesSalvas => "Configurações salvas.";
    public static string Controle => "Controle";
    public static string DoseAviso1 => " está com a dose fora dos limites mínimo e máximo.";
    public static string DoseAviso2 => " estão com a dose fora dos limites mínimo e máximo.";
    public static string DoseRealNormal => "Dose real";
    public static string Erro => "Erro";
    public static string ErroAoSalvarConfiguracaoDeDoseTeorica => "Erro ao salvar a configuração de dose teórica.";
    public static string ErroDaDoseNormal => "Erro da dose";
    public static string IdentidadeDoTrabalhoInvalida => "Nenhum trabalho selecionado: identidade do trabalho inválida.";
    public static string LegendaDesvioPadrao => "Desvio padrão";
    public static string LegendaIntervalosIguais => "Intervalos iguais";
    public static string LegendaQuantis => "Quantis";
    public static string LegendaQuebrasNaturais => "Quebras naturais";
    public static string MotorPosicional => "Motor posicional";
    public static string NaoFoiPossivelCadastrarOMapa => "Não foi possível cadastrar o mapa: ";
    public static string NaoFoiPossivelDescadastratOMapa => "Não foi possível descadastrar o mapa: ";
    public static string NoDispositivoControlando => "Salvas só no dispositivo controlando: não há trabalho por aplicação.";
    public static string PopUpAtencaoDoseShapeNaoTemPoligonos => "O shape escolhido não tem polígonos.";
    public static string PopupTesteTitle => "Aviso";
    public static string Produto1 => "Produto 1";
    public static string Produto2 => "Produto 2";
    public static string Produto3 => "Produto 3";
    public static string RPMReal => "RPM real";
    public static string RemoverShapePlanejado => "Remover o mapa planejado deste produto?";
    public static string RemoverShapePlanejadoTitulo => "Remover mapa";
    public static string SessoesDeTrabalhoNaoEncontradas => "Sessões de trabalho não encontradas: ";
    public static string Sucesso => "Sucesso";
    public static string Tabela => "Tabela";
    public static string TaxaFixakg => "Taxa fixa (kg/ha)";
    public static string TelaSelecaoMenuGpsDeslocamentoHorizontal => "Deslocamento horizontal";
    public static string TelaSelecaoMenuGpsInformacaoAntena => "Informações da antena";
    public static string TelaSelecaoMenuInstalacaoBarraDeLuz => "Barra de luz";
    public static string TelaSelecaoMenuInstalacaoSecoes => "Seções";
    public static string TelaSelecaoMenuInstalacaoTanque => "Tanque";
    public static string TelaSelecaoMenuInstalacaoTitle => "Instalação";
    public static string TelaSelecaoMenuManutencaoConfiguracaoMotor => "Motor hidráulico";
    public static string TelaSelecaoMenuManutencaoTitle => "Manutenção";
    public static string TelaSelecaoMenuOperacaoCalibracaoTextoBotao => "Calibração";
    public static string TelaSelecaoMenuOperacaoCalibracaoTitle => "Calibração";
    public static string TelaSelecaoMenuOperacaoCalibracaoVolume => "Volume";
    public static string TrabalhoNaoEncontrado => "Trabalho não encontrado: ";
    public static string VelocidadeNormal => "Velocidade";
    public static string Warning => "Aviso";
}
