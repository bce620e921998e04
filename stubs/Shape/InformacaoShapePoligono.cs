// Substituto dos dados de planejamento por shape do cadastro de trabalhos do terminal Solribex: os polígonos de um shape
// com os valores das colunas escolhidas, guardados (em JSON) no trabalho por aplicação.
using System.Text.Json.Serialization;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados
{
    public sealed class ShapePoligono
    {
        public GeoPolygon2D Poligono { get; set; }
        public float Coluna1 { get; set; }
        public float Coluna2 { get; set; }
        public float Coluna3 { get; set; }
        public float Coluna4 { get; set; }
        public float Coluna5 { get; set; }
    }

    public sealed class InformacaoShapePoligono
    {
        public string Nome { get; set; } = string.Empty;
        public string? NomeColuna1 { get; set; }
        public string? NomeColuna2 { get; set; }
        public string? NomeColuna3 { get; set; }
        public string? NomeColuna4 { get; set; }
        public string? NomeColuna5 { get; set; }
        public List<ShapePoligono> Poligonos { get; set; } = [];
    }

    /// <summary>O planejamento dos três produtos.</summary>
    [method: JsonConstructor]
    public sealed class InformacaoComTresShapesPoligono(InformacaoShapePoligono shapePoligono1, InformacaoShapePoligono shapePoligono2, InformacaoShapePoligono shapePoligono3)
    {
        public InformacaoShapePoligono ShapePoligono1 { get; set; } = shapePoligono1;
        public InformacaoShapePoligono ShapePoligono2 { get; set; } = shapePoligono2;
        public InformacaoShapePoligono ShapePoligono3 { get; set; } = shapePoligono3;
    }
}

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos
{
    public static class ExtensoesShapeMap
    {
        /// <summary>Um ShapePoligono por polígono dos shapes do mapa, com os valores das colunas dadas (0 onde não há coluna).</summary>
        public static InformacaoShapePoligono ToInformacaoShapePoligono(this ShapeMap mapa, string coluna1, string? coluna2, string? coluna3, string? coluna4, string? coluna5) =>
            new()
            {
                Nome = mapa.Name,
                NomeColuna1 = coluna1,
                NomeColuna2 = coluna2,
                NomeColuna3 = coluna3,
                NomeColuna4 = coluna4,
                NomeColuna5 = coluna5,
                Poligonos = mapa.Shapes.OfType<PolygonShape>()
                    .SelectMany(shape => shape.Polygons.Select(poligono => new ShapePoligono
                    {
                        Poligono = GeoPolygon2D.FromDegreePolygon(in poligono),
                        Coluna1 = Valor(shape, coluna1),
                        Coluna2 = Valor(shape, coluna2),
                        Coluna3 = Valor(shape, coluna3),
                        Coluna4 = Valor(shape, coluna4),
                        Coluna5 = Valor(shape, coluna5),
                    }))
                    .ToList(),
            };

        private static float Valor(Shape shape, string? coluna) => coluna is null ? 0f : (float)shape.Attributes[coluna];
    }
}
