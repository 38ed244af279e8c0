// Pruebas de la carrera: el mapamundi (GUICarrera, nodos de países y ciudades), el día en la ciudad (GUICiudad:
// asignar trabajos arrastrando fichas, recoger las recompensas, saltar el día pagando escudos o desde el mapa con el
// aviso de recarga), el jefe que lleva al partido; y las reglas: sin energía sale la recarga, saltar el día lo avanza.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CarreraTests : PruebaJuego
{
	/// <summary>
	/// Live views into the server's state: changes made before Arrancar become the starting data,
	/// and changes made later show what the client sent.
	/// </summary>
	JObject CarreraServidor { get { return (JObject)Servidor.Estado["carrera"]; } }
	JToken Recursos { get { return Servidor.Estado["recursos"]; } }

	/// <summary>Arranca hasta la home (sin bonus diario pendiente) y entra en la carrera con el botón de la barra.</summary>
	void EnCarrera()
	{
		// Without this, the pending daily bonus would come up before the home screen.
		Servidor.Estado["dailybonus"]["ultimo"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnCarrera");
		// The ES_1 node existing means the map has built its cities.
		Esperar(() => Escena == "Carrera" && Estado == "GUICarrera" && Example.Consola.Buscar("RaizCiudades/ES_1") != null);
		// Half a second of engine time lets the map settle before the first tap.
		EngineHost.Run(0.5f);
	}

	/// <summary>Del mapa a la ciudad actual (el botón del panel derecho).</summary>
	void EnCiudad()
	{
		EnCarrera();
		Orden("pulsar ActivarCiudad");
		Esperar(() => Estado == "GUICiudad");
		EngineHost.Run(0.5f);
	}

	/// <summary>Trabajos del día ya asignados en el servidor (tipo, terminado, recompensa).</summary>
	void Asignados(params JObject[] trabajos)
	{
		CarreraServidor["trabajosasignados"] = new JArray(trabajos);
		// With primeracceso false the city opens as an ongoing day with these jobs.
		CarreraServidor["primeracceso"] = false;
	}

	static JObject Trabajo(string tipo, bool terminado, int creditos = 0, int fama = 0)
	{
		JObject t = new JObject { ["tipo"] = tipo, ["terminado"] = terminado };
		// Only finished jobs get iniciado and a reward. Every reward field is given, with the
		// unused ones at zero.
		if (terminado)
		{
			t["iniciado"] = 1;
			t["recompensa"] = new JObject { ["creditos"] = creditos, ["fama"] = fama, ["phabilidad"] = 0, ["tickets"] = 0, ["energia"] = 0, ["items"] = new JArray() };
		}
		return t;
	}

	static bool Visible(string panel)
	{
		// An open panel is recognised by its pMain child.
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}


	static string Sprite(string ruta)
	{
		GameObject go = Example.Consola.Buscar(ruta);
		return go != null ? go.GetComponent<UISprite>().spriteName : null;
	}

	// El mapa se abre lejos, con los países; tocar España acerca sus ciudades (la actual marcada, con la cuenta atrás del
	// día) y pellizcar cerrando vuelve a alejar. La primera vez sale el tutorial
	[Fact]
	public void MapaConLaCiudadActual()
	{
		EnCarrera();
		Assert.True(Visible("MensajeTutorial"));
		Assert.Equal("", TextoEn("GUICarrera/Titulo"));
		Assert.Equal("TRABAJOS PENDIENTES", TextoEn("panelDerecho/lbTituloRestante"));
		// The day has just started, so the countdown reads 23:59 plus some seconds.
		Assert.Matches(@"^23:59:\d\d$", TextoEn("panelDerecho/lbTiempoRestante"));
		Assert.Null(Example.Consola.Buscar("RaizCiudades/ES_1/btnMinimizado"));
		// El camino de España a Reino Unido (un segmento que va de un nodo al otro)
		GameObject segmento = Example.Consola.Buscar("SegmentoaPais ES 0");
		Assert.NotNull(segmento);
		Assert.True(segmento.transform.Find("Grafico").localScale.x > 0f);

		Orden("pulsar Maximizar RaizCiudades/ES");
		Assert.Equal("ESPAÑA", TextoEn("GUICarrera/Titulo"));
		Assert.NotNull(Example.Consola.Buscar("RaizCiudades/ES_1/btnMinimizado"));
		Assert.Equal("mini-bocadillo-actual", Sprite("RaizCiudades/ES_1/spIcono"));
		Assert.Equal("mini-bocadillo-bloqueado", Sprite("RaizCiudades/ES_2/spIcono"));
		Assert.Equal("RIBERA", TextoEn("RaizCiudades/ES_1/widgetsBocadillo/lbPais"));
		// El país siguiente está en el mapa; sus ciudades no, hasta llegar a él
		Assert.NotNull(Example.Consola.Buscar("RaizCiudades/GB"));
		Assert.Null(Example.Consola.Buscar("RaizCiudades/GB_3"));

		// Arrastrar el mapa lo desplaza
		Vector3 antes = Example.Consola.Buscar("GUICarrera/MapaMundi").transform.localPosition;
		Assert.Equal("ok", Orden("pulsar OnDrag MapaScroll -3000,0"));
		Orden("esperar 0.5");
		Assert.NotEqual(antes.x, Example.Consola.Buscar("GUICarrera/MapaMundi").transform.localPosition.x);

		// Pellizco: dos dedos que se acercan
		Orden("tocar 100,200,20,0 300,200,-20,0 0.1");
		Assert.Equal("", TextoEn("GUICarrera/Titulo"));
		Assert.Null(Example.Consola.Buscar("RaizCiudades/ES_1/btnMinimizado"));
	}

	// Arrastrar tres fichas llena los huecos del día y enseña continuar; al mandar, el servidor guarda la asignación
	[Fact]
	public void AsignarTrabajosArrastrandoFichas()
	{
		EnCiudad();
		Assert.NotNull(Example.Consola.Buscar("GUICiudad/VentanaAsignar"));
		Assert.Null(Example.Consola.Buscar("GUICiudad/btnContinuar"));
		Orden("pulsar OnClick entrenar1");
		Orden("pulsar OnClick medios1");
		Assert.Null(Example.Consola.Buscar("GUICiudad/btnContinuar"));
		Orden("pulsar OnClick equipo1");
		Assert.NotNull(Example.Consola.Buscar("GUICiudad/btnContinuar"));
		Assert.Null(Example.Consola.Buscar("entrenar1"));
		Assert.Equal("ico-equipo", Sprite("GUICiudad/elementosAsignacionConfigurados[2]/spIcono"));

		Orden("pulsar OnMandarAsignacion");
		Esperar(() => Example.Consola.Buscar("GUICiudad/VentanaAsignar") == null);
		// OnMandarAsignacion manda el reparto fijo de OnMandarAsignacionRandom
		Assert.Equal(new[] { "entrenar", "jackpot", "medios" }, CarreraServidor["trabajosasignados"].Select(t => (string)t["tipo"]).ToArray());
		Assert.Equal("ico-entrenar", Sprite("GUICiudad/elementosAsignacionActuales[0]/spIcono"));
		// The jackpot job shows the ico-vida sprite.
		Assert.Equal("ico-vida", Sprite("GUICiudad/elementosAsignacionActuales[1]/spIcono"));
	}

	// Con los trabajos hechos se recogen las recompensas (créditos y fama al jugador); pagar escudos salta al día siguiente
	[Fact]
	public void RecogerRecompensasYSaltarElDiaPagando()
	{
		Asignados(Trabajo("entrenar", true, 30, 5), Trabajo("medios", true, 20, 10));
		int creditos = (int)Recursos["creditos"], escudos = (int)Recursos["escudos"];
		EnCiudad();
		Assert.NotNull(Example.Consola.Buscar("GUICiudad/btnRecoger"));

		Orden("pulsar OnRecoger");
		Esperar(() => (bool)CarreraServidor["jornadaresuelta"] && Visible("MensajeRecompensas"));
		// 30 + 20 credits from the two finished jobs make 50.
		Assert.Equal(creditos + 50, (int)Recursos["creditos"]);
		EngineHost.Run(3f);
		Orden("pulsar OnAceptarRecompensa MensajeRecompensas");
		Esperar(() => TextoEn("GUICiudad/lbMensajeRecompensasRecogidas").StartsWith("RECOMPENSAS RECOGIDAS"));
		Assert.Equal("+50", TextoEn("blRecompensasRecogidas/lbCreditos"));

		Orden("pulsar OnCerrarRecompensasPagando");
		Esperar(() => Estado == "GUICarrera" && (int)CarreraServidor["dia"] == 2);
		// Skipping the day by paying costs 5 shields.
		Assert.Equal(escudos - 5, (int)Recursos["escudos"]);
		Assert.Empty(CarreraServidor["trabajosasignados"]);
		// The client's own copy of the day moves to 2 as well as the server's.
		Assert.Equal(2, DatosJugador.Jugador.carrera.tiempos.dia);
	}

	// Jornada resuelta: el mapa ofrece la recarga del día; el vídeo no está (anuncios rechazados), con escudos sí se salta
	[Fact]
	public void SaltarElDiaDesdeElMapaConLaRecarga()
	{
		Asignados(Trabajo("entrenar", true, 30));
		CarreraServidor["jornadaresuelta"] = true;
		EnCarrera();
		Assert.Equal("JORNADA TERMINADA", Texto("lbTituloRestante"));

		Orden("pulsar ActivarCiudad");
		Esperar(() => Visible("MensajeRecarga"));
		Assert.Equal("NUEVA JORNADA", TextoEn("MensajeRecarga/pMain/widgetsMensajes/lbTitulo"));
		Assert.Equal("CONTINUAR", Texto("LabelVerVideo"));
		Orden("pulsar OnAceptarEscudos MensajeRecarga");
		Esperar(() => (int)CarreraServidor["dia"] == 2);
		Assert.False((bool)CarreraServidor["jornadaresuelta"]);
		// 25 starting shields minus 5 for the skip leave 20.
		Assert.Equal(20, (int)Recursos["escudos"]);
	}

	// El tercer día toca el jefe de la ciudad: el bloque de hoy lo enseña y empezar el partido lleva a su ficha en Retos
	[Fact]
	public void ElJefeLlevaAlPartido()
	{
		// Day 3 is the boss day, so no jobs are assigned.
		CarreraServidor["dia"] = 3;
		CarreraServidor["primeracceso"] = false;
		EnCarrera();
		Assert.Equal("DÍA DE PARTIDO", Texto("lbTituloRestante"));
		Orden("pulsar ActivarCiudad");
		Esperar(() => Estado == "GUICiudad");
		Assert.Equal("Toni Carrasco", TextoEn("GUICiudad/bloquePartidoHoy/lbNombre"));
		Assert.Null(Example.Consola.Buscar("GUICiudad/VentanaAsignar"));

		Orden("pulsar OnEmpezarPartido");
		Esperar(() => Escena == "Retos" && Estado == "GUISeleccionarRival");
		Assert.True(Retos.isDeCarrera);
		Assert.Equal("Toni Carrasco", Retos.RivalSeleccionado.nombre);
	}

	// Regla: sin energía para el trabajo, empezarlo abre la recarga de energía y no se pide nada al servidor
	[Fact]
	public void SinEnergiaSaleLaRecarga()
	{
		Asignados(Trabajo("entrenar", false));
		// One energy point is too little to start the training job.
		Recursos["energiaactual"] = 1;
		EnCiudad();
		Orden("pulsar OnRelizarTrabajo");
		Esperar(() => Estado == "GUIMinijuegoEntrenamiento");
		Esperar(() => Example.Consola.Buscar("GUIMinijuegoEntrenamiento/PanelTutorial") != null);
		// The tutorial panel has to be dismissed before the job starts.
		Orden("pulsar OnEmpezar PanelTutorial");
		Esperar(() => Visible("MensajeRecarga"));
		EngineHost.Run(1f);
		// Without iniciado and with the energy unchanged, the job was never started on the server.
		Assert.Null(CarreraServidor["trabajosasignados"][0]["iniciado"]);
		Assert.Equal(1, (int)Recursos["energiaactual"]);
	}
}
