// Substituto dos tipos de controlador do cadastro do terminal Solribex: os tipos de controlador Fertil e de
// navegação (com os vários nomes que o código chama para cada um) e os serviços que os identificam.
namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.TiposAplicacao
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public static class FabricaIdentidadeTipoAplicacao
    {
        public const IdentidadeTipoAplicacao Fertil = IdentidadeTipoAplicacao.Fertil;
    }
}

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

    public enum IdentidadeTipoControladorFertil
    {
        Posicional_1_Grupo_1_Pulverizador = 0,
        Posicional_2_Grupo_1_Pulverizador = 1,
        Posicional_3_Grupo_1_Pulverizador = 2,
        Posicional_1_Grupo_30_Secao_Zalrevia = 3,
        Hidraulico_1_Grupo_1_Pulverizador = 4,
        Hidraulico_1_Grupo_2_Pulverizadores = 5,
        Hidraulico_1_Grupo_3_Pulverizadores = 6,
        Hidraulico_1_Grupo_30_Secao_Zalrevia = 7,
        Fertilizacao8 = 8,

        // ModeloAplicativoFertilizacao
        Fertilizacao1 = Posicional_1_Grupo_1_Pulverizador,
        Fertilizacao3 = Posicional_2_Grupo_1_Pulverizador,
        Fertilizacao0 = Posicional_3_Grupo_1_Pulverizador,
        Fertilizacao2 = Posicional_1_Grupo_30_Secao_Zalrevia,
        Fertilizacao4 = Hidraulico_1_Grupo_1_Pulverizador,
        Fertilizacao5 = Hidraulico_1_Grupo_2_Pulverizadores,
        Fertilizacao6 = Hidraulico_1_Grupo_3_Pulverizadores,
        Fertilizacao7 = Hidraulico_1_Grupo_30_Secao_Zalrevia,

        // ModeloAplicacaoFertilizacaoBasica
        FertilizanteLiquido = Posicional_1_Grupo_1_Pulverizador,
        DoseTotalComRatio = Posicional_2_Grupo_1_Pulverizador,
        AplicacaoRatioDoseTotalComRatio = Posicional_3_Grupo_1_Pulverizador,
        AplicacaoRatioDoseTotal = Posicional_1_Grupo_30_Secao_Zalrevia,
        FertilizanteGranuladoCentrifugo = Hidraulico_1_Grupo_1_Pulverizador,
        MonitorDeCampoComRatio = Hidraulico_1_Grupo_2_Pulverizadores,
        Oryza = Hidraulico_1_Grupo_3_Pulverizadores,
        FertilizanteEmPo = Hidraulico_1_Grupo_30_Secao_Zalrevia,
        FertilizanteEmPoVenturi = Fertilizacao8,

        // ModeloApresentacaoDoseTeorica
        Aviao = Posicional_1_Grupo_1_Pulverizador,
        Pulverizador = Posicional_2_Grupo_1_Pulverizador,
        Autopropelido = Posicional_3_Grupo_1_Pulverizador,
        Distribuidor = Posicional_1_Grupo_30_Secao_Zalrevia,
        GPS_Distribuidor = Hidraulico_1_Grupo_1_Pulverizador,
        Microerosoria = Hidraulico_1_Grupo_2_Pulverizadores,
        GPS_Pulverizador = Hidraulico_1_Grupo_3_Pulverizadores,
        GPS_Microessorizador = Fertilizacao8,

        // ModeloApresentacaoMapaTrabalho
        Aplicador_Fertil = Posicional_1_Grupo_1_Pulverizador,
        Misturador_Fertil = Posicional_2_Grupo_1_Pulverizador,
        Misturador_Tatico_Fertil = Posicional_3_Grupo_1_Pulverizador,
        Compatibilizador_Aplicador_Fertil = Posicional_1_Grupo_30_Secao_Zalrevia,
        Compatibilizador_Aplicador_Tatico_Fertil = Hidraulico_1_Grupo_1_Pulverizador,
        Misturador_Com_Read_Map_Fertil = Hidraulico_1_Grupo_2_Pulverizadores,
        Misturador_Tatico_Com_Read_Map_Fertil = Hidraulico_1_Grupo_3_Pulverizadores,
        Controlador_MTX_Compatibilizador_Fertil = Hidraulico_1_Grupo_30_Secao_Zalrevia
    }

    public static class ServicoTipoControladorFertil
    {
        public static IdentidadeTipoControlador TipoControlador(IdentidadeTipoControladorFertil identidade) =>
            new(IdentidadeTipoAplicacao.Fertil, (int)identidade);
    }
}

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

    public enum IdentidadeTipoControladorNavegacao
    {
        Padrao = 0
    }

    public static class ServicoTipoControladorNavegacao
    {
        public static IdentidadeTipoControlador TipoControlador(IdentidadeTipoControladorNavegacao identidade) =>
            new(IdentidadeTipoAplicacao.Veiculo, (int)identidade);
    }
}
