// Substituto dos dados da sessão de um dispositivo no terminal Solribex: qual dispositivo é, e o comando
// corrente dele (o trabalho selecionado, se houver).
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

public sealed record IdentidadeSessaoDoDispositivo(IdentidadeDispositivo IdentidadeDispositivo);

public sealed record ComandoSessaoDoDispositivo(IdentidadeTrabalho? IdentidadeTrabalho);

public sealed record SessaoDoDispositivo(IdentidadeSessaoDoDispositivo Identidade, ComandoSessaoDoDispositivo Comando);
