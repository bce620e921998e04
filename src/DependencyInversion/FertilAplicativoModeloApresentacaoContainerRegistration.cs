/*
 * Supplies the container builder with a fixed list of presentation-model registrations for the
 * fertilizer application. The sealed class hands its static iterator straight to the
 * ImmutableContainerBuilder base constructor, so adding a type means adding one more yield line.
 * Each of the 28 entries is made by CreateTransient, and only the startup type is also chained
 * with WithAbstractions.
 */
using System.Collections.Generic;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.DependencyInversion
{
    public sealed class FertilAplicativoModeloApresentacaoContainerRegistration : ImmutableContainerBuilder
    {
        /// <summary>
        /// GetRegistrations is an iterator, so none of its CreateTransient calls run here. They run
        /// when the base class enumerates the sequence.
        /// </summary>
        public FertilAplicativoModeloApresentacaoContainerRegistration()
            : base(GetRegistrations())
        {
        }

        /// <summary>
        /// Entries are produced in the order written. Enumerating the sequence a second time reruns
        /// every CreateTransient call.
        /// </summary>
        static IEnumerable<ContainerRegistration> GetRegistrations()
        {
            yield return CreateTransient<AplicativoFertilizacaoStartup>().WithAbstractions();
            yield return CreateTransient<ModeloAplicativoFertilizacao>();
            // The configuration models come in pairs, each followed by its Guia counterpart,
            // across the hydraulic, positional and Isobus variants.
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico1P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico1PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico2P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico2PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico3P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulico3PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulicoZalrevia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional1P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional1PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional2P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional2PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional3P>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicional3PGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicionalZalrevia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoIsobus>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoIsobusGuia>();
            // The remaining types are single entries with no Guia partner.
            yield return CreateTransient<ModeloAplicacaoFertilizacaoBasica>();
            yield return CreateTransient<ModeloApresentacaoDoseTeorica>();
            yield return CreateTransient<ModeloApresentacaoDoseSensores>();
            yield return CreateTransient<ModeloApresentacaoListaDeAlarmes>();
            yield return CreateTransient<ModeloApresentacaoMapaDoseTeorica>();
            yield return CreateTransient<ModeloApresentacaoMapaShape>();
            yield return CreateTransient<ModeloApresentacaoMapaTrabalho>();
            yield return CreateTransient<ModeloApresentacaoRelatorioTrabalho>();
        }
    }
}
