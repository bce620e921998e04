// Substituto das extensões de tarefas do framework Solribex: WithSync continua no contexto de sincronização
// de quem esperou, NoSync em qualquer thread; Execute roda uma tarefa no contexto dado.
using System.Runtime.CompilerServices;

namespace Solribex
{
    public static class ExtensoesTarefa
    {
        public static ConfiguredTaskAwaitable WithSync(this Task tarefa) => tarefa.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> tarefa) => tarefa.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable NoSync(this Task tarefa) => tarefa.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> tarefa) => tarefa.ConfigureAwait(false);
    }
}

namespace Solribex.Presentation.View.Extensions
{
    public static class ExtensoesContexto
    {
        public static void Execute(this SynchronizationContext contexto, Func<Task> tarefa) =>
            contexto.Post(async _ => await tarefa(), null);
    }
}
