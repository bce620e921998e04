/*
 * Builds the settings screen model for a fertilizer application that pairs a hydraulic product
 * controller with a vehicle guidance controller. The constructor looks up the application
 * configuration by its identity and hands it, the application model and both controllers to the
 * generic base model. It then creates this screen's commands, each forwarding to the shared basic
 * fertilization model. It also lends base commands to the guidance controller and sets how each
 * controller reports telemetry and what it draws. The explicit interface members expose base
 * commands under the basic fertilization command contract.
 */
using Autofac;
using System.Threading;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Cadastro.ServicoAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Presentation.View;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;


namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao
{  
   public class ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia : 
   ModeloConfiguracaoFertilizacao<ControladorFertilProduto1HidraulicoZalrevia, ModeloControladorNavegacao>,   
   ComandosFertilizacaoBasica
   {
      public ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia
      (      
             Bus bus,     
      	     MessageDialog messageDialog,
      	     SynchronizationContext synchronizationContext, 		   
             NavigationController navigationController,
               
             ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica,
             ModeloAplicativoFertilizacao modeloAplicativo,
             ControladorFertilProduto1HidraulicoZalrevia controladorSolido,
             ControladorVeiculoGuia controladorVeiculoGuia
      ) : 

      base  
      (        
      	     bus,
       	     messageDialog,
         	 synchronizationContext,  
           	 navigationController,
           
             ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo
             (
                    IdentidadeConfiguracaoAplicativoFertilizacao.ConfiguracaoFertilHidraulicoZalreviaGuia
             ),
             
             modeloAplicativo,
             controladorSolido,
             controladorVeiculoGuia   
      )        
      {
          
            // Each lambda reads ModeloControlador when the command runs, not when it is built, so
            // it acts on whatever controller model the base holds at that moment.
            ComandoDose = new SynchronizedCommand
            (
          	    () => fertilizacaoBasica.TaskDose(ModeloControlador)			 
            );     
                               
            // The alarm task receives only the controller's identity, not the whole controller
            // model.
            ComandoAlarme = new SynchronizedCommand
            (
                () => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade)			 
            );
                           
            ComandoAbastecerTanque = new SynchronizedCommand
            (
                () => fertilizacaoBasica.TaskTanque(ModeloControlador)			 
            );  
                               
            // The theoretical doses for the three products are read from the sensors at execution
            // time; an unset reading is passed as its default value instead of stopping the
            // calibration.
            ComandoCalibracao = new SynchronizedCommand
            (                                
               () =>  fertilizacaoBasica.TaskCalibracao
               (     
               		 ModeloControlador,    
               		 ModeloControlador.Sensores.DoseTeoricaP1.GetValueOrDefault(),
               		 ModeloControlador.Sensores.DoseTeoricaP2.GetValueOrDefault(),
               		 ModeloControlador.Sensores.DoseTeoricaP3.GetValueOrDefault()	
               )                 
            );             
             
             ComandoSimulacao = new SynchronizedCommand
			(                                
               () =>  fertilizacaoBasica.TaskSimulacao
               (     
               		 ModeloControlador 
               )                 
            ); 
            // This command passes no controller to its task.
            ComandoInformacaoGps = new SynchronizedCommand
            (
                () => fertilizacaoBasica.TaskInformacaoGps()			 
            );            
            
            //CONFIGRAR OS COMANDOS DE ALTERAÇÃO DO STATUS DO CONTROLADOR E STATUS DAS SEÇÕES PARA OS REGISTROS QUE UTILIZAM NOS LISTADOS.
            controladorVeiculoGuia.ComandoAlterarStatusControlador = base.ComandoAlterarStatus;        
            // The guidance controller is handed this model's base commands, so controller status
            // and contour changes made from its lists are handled by this screen.
            controladorVeiculoGuia.ComandoAlterarContorno = base.ComandoAlterarContorno;        
            // Line changes are wired only when the guidance controller has a line control;
            // otherwise that command stays unassigned.
            if(controladorVeiculoGuia.ControlLinhas != null) controladorVeiculoGuia.ControlLinhas.ComandoAlterarLinha = base.ComandoAlterarLinha;  
            
            // The product controller sends continuous telemetry every two seconds and draws the
            // implement.
            controladorSolido.Configuracao.TelemetriaContinua  = new Second(2);
            controladorSolido.Configuracao.ShowImplemento = true;
            
            // The guidance controller has continuous and summary telemetry turned off and draws
            // neither the implement nor the polygon edges, so only the product controller shows
            // them.
            controladorVeiculoGuia.Configuracao.TelemetriaContinua  = Second.Zero;
            controladorVeiculoGuia.Configuracao.TelemetriaResumida  = false; 
            controladorVeiculoGuia.Configuracao.ShowImplemento = false;
            controladorVeiculoGuia.Configuracao.ShowArestaPoligono = false;
      }	
      
          
      /// <summary>
      /// Set once in the constructor; these read-only properties are never replaced.
      /// </summary>
      public ICommand ComandoDose {get; }    
      public ICommand ComandoAlarme {get; }                                 
      public ICommand ComandoAbastecerTanque {get; }       
      public ICommand ComandoCalibracao {get; }       
      public ICommand ComandoSimulacao {get; }
      public ICommand ComandoInformacaoGps {get; }
      
      //IMPLEMENTAÇÃO DA INTERFACE COMANDOS BASICOS DO APLICATIVO DE FERTILIZAÇÃO
      ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao {get => base.ComandoAlterarStatusSecao;}
      /// <summary>
      /// Like the section status member, each explicit member returns the base command itself, so
      /// callers using the interface reach the same instances the base exposes.
      /// </summary>
      ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus {get => base.ComandoAlterarStatus;}
      ICommand ComandosFertilizacaoBasica.ComandoAlterarCorte {get => base.ComandoAlterarCorte;}
      ICommand ComandosFertilizacaoBasica.ComandoAlterarCorteSecao {get => base.ComandoAlterarCorteSecao;}  
      ICommand ComandosFertilizacaoBasica.ComandoVoltar {get => base.ComandoVoltar;} 
   }
}
