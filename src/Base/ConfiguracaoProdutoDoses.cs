/*
 * Holds one product's dose settings and derives maximum, minimum, mean and total product from
 * polygon maps. CalcularValoresInfoShape reads Coluna1 of each polygon in InformacaoShapePoligono
 * and projects the polygons to UTM to get their areas. OnShapeMapsChanged lists the numeric
 * columns of a loaded ShapeMap and precomputes per-column statistics into four parallel arrays in
 * the order of ColumnasMapaProduto. CalcularValoresShapeMap and
 * OnColumnaSelecionadaMapaProdutoChanged then read the selected column's entry. The UTM zone field
 * is shared by both paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Mathematics.Model.Data;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;

public partial class ConfiguracaoProdutoDoses : INotifyPropertyChanged
{
	/// <summary>
	/// Set by CalcularValoresInfoShape, or taken from the first vertex of the first polygon when a
	/// ShapeMap arrives and no zone is set yet.
	/// </summary>
	private UtmZone zona;

	/// <summary>
	/// These four arrays hold one entry per column in ColumnasMapaProduto, at the same index.
	/// </summary>
	private float[] maximos = new float[1];

	private float[] minimos = new float[1];

	private float[] medias = new float[1];

	private float[] totais = new float[1];

	public string NomeDoProduto { get; set; } = string.Empty;

	public string NomeShape { get; set; } = StringsFertil.TaxaFixakg;

	public InformacaoShapePoligono InformacaoShapePoligono { get; set; }

	public ObservableCollection<string> ColumnasMapaProduto { get; } = new ObservableCollection<string>();


	public float Dose { get; set; }

	public float DoseAnterior { get; set; }

	public float DoseMaxima { get; set; }

	public float DoseMinima { get; set; }

	public string ColumnaSelecionadaMapaProduto { get; set; }

	public float MaximaProduto { get; set; }

	public float MinimaProduto { get; set; }

	public float MediaProduto { get; set; }

	public float TotalProduto { get; set; }

	public bool Alterado { get; set; }

	public bool PodeSalvar { get; set; }

	public bool TemShape { get; set; }

	public Solribex.Mathematics.Model.GeoMapping.ShapeMap ShapeMaps { get; set; }

	/// <summary>
	/// A new list is built on each access. Columns whose data type is not in it are left out of
	/// ColumnasMapaProduto.
	/// </summary>
	internal static List<Type> NumericType => new List<Type>
	{
		typeof(byte),
		typeof(short),
		typeof(int),
		typeof(long),
		typeof(sbyte),
		typeof(ushort),
		typeof(uint),
		typeof(ulong),
		typeof(float),
		typeof(double)
	};

	/// <summary>
	/// Calcula os valores das doses do shape que foi criado no sistema.
	/// </summary>
	public Task CalcularValoresInfoShape(UtmZone zona)
	{
		if (InformacaoShapePoligono == null)
		{
			return Task.CompletedTask;
		}
		this.zona = zona;
		// Built by projecting the same sequence, so list[indice] below is the metric polygon for
		// the current item.
		List<Polygon2D> list = InformacaoShapePoligono.Poligonos.Select(p =>
		{
			GeoPolygon2D poligono = p.Poligono;
			return UtmConversions.ToUtm(in poligono, zona).ToMetrePolygon();
		}).ToList();
		MaximaProduto = InformacaoShapePoligono.Poligonos[0].Coluna1;
		MinimaProduto = InformacaoShapePoligono.Poligonos[0].Coluna1;
		float somaDoses = 0f;
		double hectares = 0.0;
		float area = 0f;
		double total = 0.0;
		int indice = 0;
		foreach (ShapePoligono item in InformacaoShapePoligono.Poligonos)
		{
			if (MaximaProduto < item.Coluna1)
			{
				MaximaProduto = item.Coluna1;
			}
			if (MinimaProduto > item.Coluna1)
			{
				MinimaProduto = item.Coluna1;
			}
			area = list[indice].Area().DoubleToFloat();
			// Doses or areas of zero or less still update the maximum and minimum, but add nothing
			// to the sum or the total.
			if (item.Coluna1 > 0f && area > 0f)
			{
				somaDoses += item.Coluna1;
				// Square metres to hectares, e.g. 25000 m² gives 2.5 ha, and a dose of 100 adds
				// 250 to the total.
				hectares = area / 10000f;
				total += hectares * item.Coluna1;
			}
			indice++;
		}
		// The divisor counts every polygon, e.g. doses 100, 0 and 200 give 300 / 3 = 100.
		MediaProduto = somaDoses / InformacaoShapePoligono.Poligonos.Count;
		TotalProduto = total.DoubleToFloat();
		return Task.CompletedTask;
	}

	public void CalcularValoresShapeMap()
	{
		if (ShapeMaps != null && ColumnaSelecionadaMapaProduto != null)
		{
			// The position of the column in the list selects its precomputed entry in the parallel
			// arrays.
			int index = ColumnasMapaProduto.IndexOf(ColumnaSelecionadaMapaProduto);
			MaximaProduto = maximos[index];
			MinimaProduto = minimos[index];
			MediaProduto = medias[index];
			TotalProduto = totais[index];
		}
	}

	public Task TransformarShapePoligono()
	{
		if (ShapeMaps == null || ColumnaSelecionadaMapaProduto == null)
		{
			return Task.CompletedTask;
		}
		InformacaoShapePoligono = ShapeMaps.ToInformacaoShapePoligono(ColumnaSelecionadaMapaProduto, null, null, null, null);
		return Task.CompletedTask;
	}

	private void OnColumnaSelecionadaMapaProdutoChanged()
	{
		if (!ColumnaSelecionadaMapaProduto.IsNullOrEmpty())
		{
			CalcularValoresShapeMap();
		}
		if (TemShape)
		{
			// The change only counts as a change when a shape is loaded and it offers more than
			// one column to choose from.
			Alterado = ColumnasMapaProduto.Count > 1;
		}
		else
		{
			Alterado = false;
		}
	}

	private void OnShapeMapsChanged()
	{
		if (ShapeMaps == null || !ShapeMaps.Shapes.ContainsAnyOfType<PolygonShape>())
		{
			if (InformacaoShapePoligono == null)
			{
				TemShape = false;
			}
			ColumnasMapaProduto.Clear();
			ColumnaSelecionadaMapaProduto = null;
			return;
		}
		List<PolygonShape> list = ShapeMaps.Shapes.OfType<PolygonShape>().ToList();
		if (zona.IsNull())
		{
			Polygon2D primeiro = list[0].Polygons[0];
			GeoPolygon2D primeiroGeo = Solribex.Mathematics.Model.Geographic.GeoPolygon2D.FromDegreePolygon(in primeiro);
			Position2D position = primeiroGeo[0];
			zona = new UtmZoneRelative(in position);
		}
		TemShape = true;
		ColumnasMapaProduto.Clear();
		foreach (Column column in ShapeMaps.Columns)
		{
			if (column.DataType != null && NumericType.Contains(column.DataType) && column.Name != null)
			{
				ColumnasMapaProduto.Add(column.Name);
			}
		}
		// With no usable numeric column the map is dropped and the arrays keep their previous
		// contents.
		if (ColumnasMapaProduto.Count == 0)
		{
			ShapeMaps = null;
			return;
		}
		maximos = new float[ColumnasMapaProduto.Count];
		minimos = new float[ColumnasMapaProduto.Count];
		medias = new float[ColumnasMapaProduto.Count];
		totais = new float[ColumnasMapaProduto.Count];
		// Starting at float.MaxValue makes the first value seen become the minimum. The maximums
		// start at zero from the new array.
		for (int i = 0; i < minimos.Length; i++)
		{
			minimos[i] = float.MaxValue;
		}
		foreach (PolygonShape p in list)
		{
			float valor = 0f;
			if (p.IsNull())
			{
				continue;
			}
			float area = 0f;
			foreach (Polygon2D polygon in p.Polygons)
			{
				GeoPolygon2D poligonoGeo = Solribex.Mathematics.Model.Geographic.GeoPolygon2D.FromDegreePolygon(in polygon);
				// Every part of a multi-part shape adds its UTM area to the shape's area.
				area += UtmConversions.ToUtm(in poligonoGeo, zona).Area().Value.DoubleToFloat();
			}
			for (int j = 0; j < ColumnasMapaProduto.Count; j++)
			{
				valor = p.Attributes[ColumnasMapaProduto[j]].DoubleToFloat();
				if (valor > 0f && area > 0f)
				{
					totais[j] += area / 10000f * valor;
					// Adds each positive value divided by the shape count, e.g. values 80, 0, 120
					// and 40 over 4 shapes give 60.
					medias[j] += valor / list.Count;
				}
				if (valor > maximos[j])
				{
					maximos[j] = valor;
				}
				if (valor < minimos[j])
				{
					minimos[j] = valor;
				}
			}
		}
		// The first column becomes the default selection, and its statistics are shown first.
		MaximaProduto = maximos[0];
		MinimaProduto = minimos[0];
		TotalProduto = totais[0];
		MediaProduto = medias[0];
		ColumnaSelecionadaMapaProduto = ColumnasMapaProduto[0];
		NomeShape = ShapeMaps.Name;
	}

	public event PropertyChangedEventHandler PropertyChanged;
}
