namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;

public partial class ConfiguracaoProdutoDoses
{
	/// <summary>
	/// A dose digitada pelo operador conta como alteração do produto, a salvar.
	/// </summary>
	private void OnDoseChanged()
	{
		// DoseAnterior is left as it was; only the flag changes.
		Alterado = true;
	}
}
