// Substituto dos parâmetros do controlador Fertil no cadastro do terminal Solribex (null: não configurado).
namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Parametros;

public sealed class ParametrosFertil
{
    public string? NomeProdutoP1 { get; set; }

    public string? NomeProdutoP2 { get; set; }

    public string? NomeProdutoP3 { get; set; }

    public float? TanqueP1 { get; set; }

    public float? TanqueP2 { get; set; }

    public float? TanqueP3 { get; set; }

    public float? PorcentagemNivelTanqueP1 { get; set; }

    public float? PorcentagemNivelTanqueP2 { get; set; }

    public float? PorcentagemNivelTanqueP3 { get; set; }

    public float? VoltasCalibracaoP1 { get; set; }
}
