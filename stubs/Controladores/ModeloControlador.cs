// Substituto da base dos modelos de controlador do terminal Solribex (o lado do terminal de cada ECU):
// o estado que as telas de operação alteram (status, seções, corte) e a sessão do dispositivo que o terminal mantém.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;

public abstract class ModeloControlador
{
    private readonly HashSet<int> secoesDesligadas = new();
    private readonly HashSet<int> secoesCortadas = new();

    public ConfiguracaoModeloControlador Configuracao { get; } = new();

    /// <summary>O controlador está ligado (aplicando).</summary>
    public bool Ligado { get; private set; }

    /// <summary>O corte geral do implemento está acionado.</summary>
    public bool Cortado { get; private set; }

    public IReadOnlyCollection<int> SecoesDesligadas => secoesDesligadas;

    public IReadOnlyCollection<int> SecoesCortadas => secoesCortadas;

    public void Ligar(bool ligar) => Ligado = ligar;

    public void AlterarCorte() => Cortado = !Cortado;

    public void AlterarStatusSecao(int secao)
    {
        if (!secoesDesligadas.Remove(secao))
            secoesDesligadas.Add(secao);
    }

    public void AlterarCorteSecao(int secao)
    {
        if (!secoesCortadas.Remove(secao))
            secoesCortadas.Add(secao);
    }
}

/// <summary>Como o terminal registra e desenha o que o controlador faz.</summary>
public sealed class ConfiguracaoModeloControlador
{
    public Second TelemetriaContinua { get; set; }

    public bool TelemetriaResumida { get; set; }

    public bool ShowImplemento { get; set; }

    public bool ShowArestaPoligono { get; set; }
}

/// <summary>A sessão corrente do dispositivo (terminal), a mesma para todos os controladores; o terminal a troca
/// quando muda o dispositivo ou o trabalho selecionado.</summary>
public sealed class SessaoDoDispositivoCorrente
{
    public SessaoDoDispositivo Sessao { get; set; } =
        new(new IdentidadeSessaoDoDispositivo(new IdentidadeDispositivo()), new ComandoSessaoDoDispositivo(null));
}
