// Substituto da API de contêiner de dependências do framework Solribex (Solribex.Infraestrutura.Dependency),
// montada sobre o Autofac: cada módulo declara as suas registrações e o terminal junta todas num só contêiner.
using Autofac;

namespace Solribex.Infraestrutura.Dependency;

public sealed class ContainerRegistration(Type tipo, bool singleton)
{
    private bool comAbstracoes;

    /// <summary>Registra o tipo também sob as suas classes base e interfaces.</summary>
    public ContainerRegistration WithAbstractions()
    {
        comAbstracoes = true;
        return this;
    }

    internal void Aplicar(ContainerBuilder builder)
    {
        var registro = builder.RegisterType(tipo).AsSelf();
        if (comAbstracoes)
        {
            registro.AsImplementedInterfaces();
            for (var b = tipo.BaseType; b != null && b != typeof(object); b = b.BaseType)
                registro.As(b);
        }
        if (singleton)
            registro.SingleInstance();
    }
}

public abstract class ImmutableContainerBuilder(IEnumerable<ContainerRegistration> registrations)
{
    private readonly ContainerRegistration[] registrations = registrations.ToArray();

    protected static ContainerRegistration CreateTransient<T>() => new(typeof(T), false);

    protected static ContainerRegistration CreateSingleton<T>() => new(typeof(T), true);

    /// <summary>Aplica as registrações deste módulo ao contêiner que o terminal monta.</summary>
    public void Registrar(ContainerBuilder builder)
    {
        foreach (var registration in registrations)
            registration.Aplicar(builder);
    }
}
