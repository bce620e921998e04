/*
 * Declares the ICommand properties a fertilization presentation model exposes for binding: status
 * and cut changes (whole and per section), going back, dose, alarm, tank refill, calibration,
 * simulation and GPS information.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;

/// <summary>
/// Only getters are declared, so each implementer decides how its commands are built and when they
/// may execute.
/// </summary>
public interface ComandosFertilizacaoBasica
{
	System.Windows.Input.ICommand ComandoAlterarStatusSecao { get; }

	System.Windows.Input.ICommand ComandoAlterarStatus { get; }

	System.Windows.Input.ICommand ComandoAlterarCorte { get; }

	System.Windows.Input.ICommand ComandoAlterarCorteSecao { get; }

	System.Windows.Input.ICommand ComandoVoltar { get; }

	System.Windows.Input.ICommand ComandoDose { get; }

	System.Windows.Input.ICommand ComandoAlarme { get; }

	System.Windows.Input.ICommand ComandoAbastecerTanque { get; }

	System.Windows.Input.ICommand ComandoCalibracao { get; }

	System.Windows.Input.ICommand ComandoSimulacao { get; }

	System.Windows.Input.ICommand ComandoInformacaoGps { get; }
}
