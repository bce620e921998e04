namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public partial class ModeloApresentacaoMapaTrabalho
{
	/// <summary>
	/// Pede à view o popup de erro, com o título e a mensagem.
	/// </summary>
	public event EventHandler<(string Titulo, string Mensagem)>? ShowPopupErro;

	/// <summary>
	/// Desenha o contorno do trabalho; sem contorno carregado, não há o que desenhar.
	/// </summary>
	private Task DesenharContorno()
	{
		// Completes at once, so the load sequence can await it before the telemetry is filled.
		return Task.CompletedTask;
	}
}
