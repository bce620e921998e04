// Substituto das configurações do aplicativo de fertilização do cadastro do terminal Solribex: as 18
// configurações (com os vários nomes que o código chama para cada uma) e o serviço que as identifica.
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;

public enum IdentidadeConfiguracaoAplicativoFertilizacao
{
    Posicional_1_Grupo_1_Pulverizador = 0,
    Hidraulico_1_Grupo_1_Pulverizador = 1,
    Posicional_1_Grupo_1_Pulverizador_Guia = 2,
    Hidraulico_1_Grupo_1_Pulverizador_Guia = 3,
    Posicional_1_Grupo_2_Pulverizadores = 4,
    Hidraulico_1_Grupo_2_Pulverizadores = 5,
    Posicional_1_Grupo_2_Pulverizadores_Guia = 6,
    Hidraulico_1_Grupo_2_Pulverizadores_Guia = 7,
    Posicional_1_Grupo_3_Pulverizadores = 8,
    Hidraulico_1_Grupo_3_Pulverizadores = 9,
    Posicional_1_Grupo_3_Pulverizadores_Guia = 10,
    Hidraulico_1_Grupo_3_Pulverizadores_Guia = 11,
    Posicional_1_Grupo_30_Secao_Zalrevia = 12,
    Hidraulico_1_Grupo_30_Secao_Zalrevia = 13,
    Posicional_1_Zalrevia_Guia = 14,
    Hidraulico_1_Zalrevia_Guia = 15,
    Posicional_Isobus = 16,
    Posicional_Isobus_Guia = 17,

    // telas de operação
    Padrao = Posicional_1_Grupo_1_Pulverizador,
    INSTANCIA0_TELEMETRIA = Hidraulico_1_Grupo_1_Pulverizador,
    Padrao_Guia = Posicional_1_Grupo_1_Pulverizador_Guia,
    INSTANCIA2_GUIA = Hidraulico_1_Grupo_1_Pulverizador_Guia,
    FertilizacaoDoseManual2P = Posicional_1_Grupo_2_Pulverizadores,
    INSTANCIA1_TELEMETRIA = Hidraulico_1_Grupo_2_Pulverizadores,
    FertilizacaoGuiada2P = Posicional_1_Grupo_2_Pulverizadores_Guia,
    Configuracao7 = Hidraulico_1_Grupo_2_Pulverizadores_Guia,
    FertilizacaoDoseManual3P = Posicional_1_Grupo_3_Pulverizadores,
    Configuracao9 = Hidraulico_1_Grupo_3_Pulverizadores,
    ConfiguracaoPosicional3P = Posicional_1_Grupo_3_Pulverizadores_Guia,
    FERTILIZACAO_HIDRAULICO_3_PRODUTOS_GUIA = Hidraulico_1_Grupo_3_Pulverizadores_Guia,
    ConfiguracaoPosicionalZalrevia = Posicional_1_Grupo_30_Secao_Zalrevia,
    FERTILIZACAO_HIDRAULICO_ZALREVIA = Hidraulico_1_Grupo_30_Secao_Zalrevia,
    AplicativoGuiaPosicional1SerieSolidoSerieManual = Posicional_1_Zalrevia_Guia,
    ConfiguracaoFertilHidraulicoZalreviaGuia = Hidraulico_1_Zalrevia_Guia,
    ConfiguracaoFertilIsobus = Posicional_Isobus,
    Isobus_Guia = Posicional_Isobus_Guia,

    // ModeloAplicativoFertilizacao
    Produto1 = Posicional_1_Grupo_1_Pulverizador,
    Granulado2Teste = Hidraulico_1_Grupo_1_Pulverizador,
    Produto1Navegacao = Posicional_1_Grupo_1_Pulverizador_Guia,
    Granulado2TesteNavegacao = Hidraulico_1_Grupo_1_Pulverizador_Guia,
    Produto2 = Posicional_1_Grupo_2_Pulverizadores,
    Teste2 = Hidraulico_1_Grupo_2_Pulverizadores,
    Produto2Navegacao = Posicional_1_Grupo_2_Pulverizadores_Guia,
    Teste2Navegacao = Hidraulico_1_Grupo_2_Pulverizadores_Guia,
    Produto3 = Posicional_1_Grupo_3_Pulverizadores,
    Fertilizacao2 = Hidraulico_1_Grupo_3_Pulverizadores,
    Produto3Navegacao = Posicional_1_Grupo_3_Pulverizadores_Guia,
    Fertilizacao2Navegacao = Hidraulico_1_Grupo_3_Pulverizadores_Guia,
    Teste1 = Posicional_1_Grupo_30_Secao_Zalrevia,
    Teste3 = Hidraulico_1_Grupo_30_Secao_Zalrevia,
    Teste1Navegacao = Posicional_1_Zalrevia_Guia,
    Teste3Navegacao = Hidraulico_1_Zalrevia_Guia,
    FertilizacaoNH3 = Posicional_Isobus,
    FertilizacaoNH3Navegacao = Posicional_Isobus_Guia
}

public static class ServicoConfiguracaoAplicativoFertilizacao
{
    public static IdentidadeConfiguracaoAplicativo ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao identidade) =>
        new(FabricaIdentidadeAplicativo.Fertilizacao, (int)identidade);
}
