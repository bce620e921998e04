// Substituto das fábricas de telas do terminal Solribex: cada Create resolve do contêiner uma tela nova.
using Autofac;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Apresentacao.Terminal;

public sealed class FabricaContainer<T>(ILifetimeScope escopo) : Factory<T>
    where T : notnull
{
    public T Create() => escopo.Resolve<T>();
}
