/*
 * A screen model for editing the doses of up to three fertilizer products and sending them to the
 * controller model. OnRunStarting stores the incoming controller model and subscribes to two of
 * its change events, which reload shape data on the synchronization context. It then decides from
 * the configured product names which of products 2 and 3 are active. Saving checks each product
 * that has no shape against its minimum and maximum dose. If any are out of range it shows an
 * error; otherwise it pushes the doses through TrocarComando when something changed and resets the
 * change tracking. CarregarTrabalhoPorAplicacao asks the bus for three polygon shapes and switches
 * each product to shape mode when its shape has polygons.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.Extensions;



namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao
{
    

    public class ModeloApresentacaoDoseSensores : ModeloApresentacaoBase<ModeloControladorFertil>
    {
        public ModeloApresentacaoDoseSensores(
            Bus bus,
            MessageDialog messageDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController) :
            base(bus, messageDialog, synchronizationContext, navigationController)
        {

            // The command wraps TaskComandoSalvar, whose result is true only when the save reaches
            // the end.
            ComandoSalvar = new SynchronizedCommand(TaskComandoSalvar);

            // The three configurations are created once and exposed through getter-only
            // properties, so the view always binds to the same instances. The default names set
            // here are overwritten in OnRunStarting with the names from the controller parameters.
            Produto1 = new ConfiguracaoProdutoDoses();
            Produto2 = new ConfiguracaoProdutoDoses();
            Produto3 = new ConfiguracaoProdutoDoses();

            Produto1.NomeDoProduto = StringsFertil.Produto1;
            Produto2.NomeDoProduto = StringsFertil.Produto2;
            Produto3.NomeDoProduto = StringsFertil.Produto3;
        }

        public ConfiguracaoProdutoDoses Produto1 { get; }

        public ConfiguracaoProdutoDoses Produto2 { get; }

        public ConfiguracaoProdutoDoses Produto3 { get; }

        private ICommand _showPopupSalvar;
        public ICommand ShowPopupSalvar
        {
            get => _showPopupSalvar;
            set
            {
                // Like the other setters here, this one returns early on an equal value, so
                // PropertyChanged fires only on a real change.
                if (Equals(_showPopupSalvar, value) == true) return;
                _showPopupSalvar = value;
                OnPropertyChanged();
            }
        }
        public ICommand ComandoSalvar { get; }

        /// <summary>
        /// This flag is only ever set to false in the shown code, when save validation finds
        /// out-of-range doses.
        /// </summary>
        private bool _bordeTravarShown = false;
        public bool BordeTravarShown
        {
            get => _bordeTravarShown;
            set
            {
                if (_bordeTravarShown == value) return;
                _bordeTravarShown = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only OnRunStarting sets this flag, so it reflects the parameters at run start. Product 1
        /// has no such flag and is always validated.
        /// </summary>
        private bool _produto2Ativo;
        public bool Produto2Ativo
        {
            get => _produto2Ativo;
            private set
            {
                if (_produto2Ativo == value) return;
                _produto2Ativo = value;
                OnPropertyChanged();
            }
        }

        private bool _produto3Ativo;
        public bool Produto3Ativo
        {
            get => _produto3Ativo;
            private set
            {
                if (_produto3Ativo == value) return;
                _produto3Ativo = value;
                OnPropertyChanged();
            }
        }
        private ModeloControladorFertil _modeloControlador;
        public ModeloControladorFertil ModeloControlador
        {
            get => _modeloControlador;
            set
            {
                if (Equals(_modeloControlador, value) == true) return;
                _modeloControlador = value;
                OnPropertyChanged();
            }
        }

        protected override async Task OnRunStarting(ModeloControladorFertil input)
        {
            ModeloControlador = input;

            // Both handlers marshal the reload onto the SynchronizationContext, so the Produto
            // objects are only updated there.
            ModeloControlador.TrabalhoPorAplicacaoAlterado += (_, _) =>
            {
                this.SynchronizationContext.Execute(async ()=>
                {
                    await this.CarregarTrabalhoPorAplicacao();
                });
            };

            ModeloControlador.ParametrosFertilChanged += async () =>
            {
                SynchronizationContext.Execute(async () =>
                {
                    await this.CarregarTrabalhoPorAplicacao();
                });
            };

            // A product counts as active when its name is non-null; an empty name still counts as
            // active.
            if (ModeloControlador.Parametros.NomeProdutoP2 != null)
            {
                Produto2Ativo = true;
            }
            else
            {
                Produto2Ativo = false;
            }

            if (ModeloControlador.Parametros.NomeProdutoP3 != null)
                Produto3Ativo = true;
            else
            {
                Produto3Ativo = false;
            }

            // For an inactive product this sets the name to null, replacing the default set in the
            // constructor.
            Produto1.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP1;
            Produto2.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP2;
            Produto3.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP3;
        }

        protected async Task<bool> TaskComandoSalvar()
        {
            var produtosAtivos = string.Empty;

            var index = 0;

            // Products driven by a shape skip the range check because their saved dose can come
            // from the sensor's theoretical dose. A MaximaProduto of 0 means no upper limit.
            // Example: with Minima 50 and Maxima 0, a dose of 40 fails and a dose of 500 passes.
            if (Produto1.TemShape == false)
            {
                if (Produto1.Dose < Produto1.MinimaProduto || (Produto1.MaximaProduto != 0 && Produto1.Dose > Produto1.MaximaProduto))
                {
                    produtosAtivos = produtosAtivos + Produto1.NomeDoProduto;
                    index++;
                }
            }

            if (Produto2Ativo == true && Produto2.TemShape == false)
            {
                if (Produto2.Dose < Produto2.MinimaProduto ||
                    (Produto2.MaximaProduto != 0 &&
                     Produto2.Dose > Produto2.MaximaProduto))
                {
                    // The separator is added only after a name is already present. Example: if
                    // products 1 and 3 fail, the text becomes "name1, name3" and index ends at 2.
                    if (index >= 1)
                        produtosAtivos = produtosAtivos + ", ";

                    produtosAtivos = produtosAtivos + Produto2.NomeDoProduto;
                    index++;
                }
            }

            if (Produto3Ativo == true && Produto3.TemShape == false)
            {
                if (Produto3.Dose < Produto3.MinimaProduto ||
                    (Produto3.MaximaProduto != 0 &&
                     Produto3.Dose > Produto3.MaximaProduto))
                {
                    if (index >= 1)
                        produtosAtivos = produtosAtivos + ", ";

                    produtosAtivos = produtosAtivos + Produto3.NomeDoProduto;
                    index++;
                }
            }

            // index counts the failing products. A count of 1 picks DoseAviso1 and a count of 2 or
            // 3 picks DoseAviso2. Returning false here skips the save, so the Alterado flags and
            // DoseAnterior values stay as they were.
            if (index > 0)
            {
                this.BordeTravarShown = false;

                if (index == 1)
                    await MessageDialog.ShowAsync(
                            produtosAtivos + StringsFertil.DoseAviso1, StringsFertil.Erro, EventLevel.Error).WithSync();
                else
                    await MessageDialog.ShowAsync(produtosAtivos + StringsFertil.DoseAviso2,
                            StringsFertil.Erro, EventLevel.Error).WithSync();
                        
                return false;
            }

            // The command is sent only when at least one product changed. For a product with a
            // shape, the sensor's theoretical dose is used, falling back to the typed dose when
            // that is null.
            if (Produto1.Alterado == true || Produto2.Alterado == true || Produto3.Alterado == true)
            {
                ModeloControlador.TrocarComando(
                    Produto1.TemShape == false? Produto1.Dose : ModeloControlador.Sensores.DoseTeoricaP1 ?? Produto1.Dose,
                    Produto2.TemShape == false? Produto2.Dose : ModeloControlador.Sensores.DoseTeoricaP2 ?? Produto2.Dose,
                    Produto3.TemShape == false? Produto3.Dose : ModeloControlador.Sensores.DoseTeoricaP3 ?? Produto3.Dose,
                    false);
            }

            // The success dialog appears even when no product changed and nothing was sent.
            await MessageDialog.ShowAsync(
                    StringsFertil.ConfiguracoesSalvas ?? "", StringsFertil.Sucesso, EventLevel.Information)
                .WithSync();

            // The reset comes after the dialog and covers all three products, inactive ones
            // included. DoseAnterior then holds the dose that was just saved.
            Produto1.Alterado = false;
            Produto2.Alterado = false;
            Produto3.Alterado = false;

            Produto1.DoseAnterior = Produto1.Dose;
            Produto2.DoseAnterior = Produto2.Dose;
            Produto3.DoseAnterior = Produto3.Dose;
            
            return true;
        }

        private async Task CarregarTrabalhoPorAplicacao()
        {
            // Without planning data the method returns early and leaves the current shape state
            // untouched.
            if (ModeloControlador.TrabalhoPorAplicacao.InformacaoPlanejamento.Data.Any() == false)
                return;

            var consulta = new ObterInformacaoTrabalho<InformacaoComTresShapesPoligono>(
                ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                ModeloControlador.TrabalhoPorAplicacao.InformacaoPlanejamento);

            var resultado = await Bus.Send(consulta).WithSync();

            // Only the NadaProcessado failure clears the three polygons, and it leaves TemShape
            // and the column lists as they were. Any other failure is caught by the null check
            // below and returns with no change.
            if (!resultado.TryGetValue(out var informacaoComTresShapes, out var avisoShapeProduto) &&
                avisoShapeProduto == AvisosTrabalho.NadaProcessado)
            {
                Produto1.InformacaoShapePoligono = null;
                Produto2.InformacaoShapePoligono = null;
                Produto3.InformacaoShapePoligono = null;
                return;
            }

            if (informacaoComTresShapes == null)
                return;

            // A shape counts only if it has at least one polygon. Each reload appends the shape's
            // first column name to the list, and the selection is always set to the list's first
            // entry.
            if (informacaoComTresShapes.ShapePoligono1.Poligonos.Count > 0)
            {
                Produto1.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono1;
                Produto1.TemShape = true;
                Produto1.NomeShape = informacaoComTresShapes.ShapePoligono1.Nome;
                Produto1.ColumnasMapaProduto.Add(Produto1.InformacaoShapePoligono.NomeColuna1);
                Produto1.ColumnaSelecionadaMapaProduto = Produto1.ColumnasMapaProduto[0];
            }
            else
            {
                // Setting TemShape to false puts this product back under the dose range check when
                // saving. The InformacaoShapePoligono assigned earlier is not cleared here.
                Produto1.TemShape = false;
            }
            if (informacaoComTresShapes.ShapePoligono2.Poligonos.Count > 0)
            {
                Produto2.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono2;
                Produto2.TemShape = true;
                Produto2.NomeShape = informacaoComTresShapes.ShapePoligono2.Nome;
                Produto2.ColumnasMapaProduto.Add(Produto2.InformacaoShapePoligono.NomeColuna1);
                Produto2.ColumnaSelecionadaMapaProduto = Produto2.ColumnasMapaProduto[0];
            }
            else
            {
                Produto2.TemShape = false;
            }
            if (informacaoComTresShapes.ShapePoligono3.Poligonos.Count > 0)
            {
                Produto3.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono3;
                Produto3.TemShape = true;
                Produto3.NomeShape = informacaoComTresShapes.ShapePoligono3.Nome;
                Produto3.ColumnasMapaProduto.Add(Produto3.InformacaoShapePoligono.NomeColuna1);
                Produto3.ColumnaSelecionadaMapaProduto = Produto3.ColumnasMapaProduto[0];
            }
            else
            {
                Produto3.TemShape = false;
            }
        }
    }
}
