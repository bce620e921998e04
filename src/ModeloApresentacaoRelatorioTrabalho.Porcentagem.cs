using System.Globalization;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public partial class ModeloApresentacaoRelatorioTrabalho
{
    /// <summary>
    /// Calcula a parte de cada tempo (trabalhado, em translado, parado) na soma dos tempos dos indicadores exibidos.
    /// </summary>
    private void GerarPorcentagem()
    {
        // A missing time counts as zero.
        var trabalhado = Indicadores.TempoTrabalhado ?? 0f;
        var emTranslado = Indicadores.TempoTranslado ?? 0f;
        var parado = Indicadores.TempoImprodutivo ?? 0f;
        var total = trabalhado + emTranslado + parado;

        TrabalhadoPorcentagem = Porcentagem(trabalhado, total);
        EmTransladoPorcentagem = Porcentagem(emTranslado, total);
        ParadoPorcentagem = Porcentagem(parado, total);
    }

    /// <summary>
    /// A total of zero gives "0.0%" instead of dividing by zero. Each share is rounded on its own,
    /// so times 1, 1 and 1 show 33.3% three times.
    /// </summary>
    private static string Porcentagem(float tempo, float total) =>
        (total > 0f ? 100f * tempo / total : 0f).ToString("0.0", CultureInfo.InvariantCulture) + "%";
}
