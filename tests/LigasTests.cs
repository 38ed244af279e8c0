// Pruebas de la liga y la copa: la pantalla de ligas (GUILigas: temporada y clasificación, jornada con sus partidos, jugar
// la jornada hasta el partido, cambiar de página), el partido de liga perdido que se recupera cifrado al volver (PlayerPrefs
// "PartidoLigaActual"), el fin de temporada (tabla de premios, recoger, ascenso, ofertas -> escena Oferta, compartir
// rechazado), abandonar la liga; y las reglas de la clasificación, el avance de jornada y los ascensos/descensos.
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using Newtonsoft.Json.Linq;
using Servidor;
using UnityEngine;
using Xunit;

public class LigasTests : PruebaJuego
{
	JObject LigaServidor { get { return (JObject)Servidor.Estado["liga"]; } }
	JArray Calendario { get { return (JArray)LigaServidor["calendario"]; } }
	JToken Recursos { get { return Servidor.Estado["recursos"]; } }
	int IdMio { get { return (int)LigaServidor["equipos"].First(e => (bool?)e["mio"] == true)["id"]; } }

	/// <summary>Arranca hasta la home, entra en Retos con la barra y en ligas con su botón.</summary>
	void EnRetos()
	{
		Servidor.Estado["dailybonus"]["ultimo"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Arrancar();
		Esperar(() => Estado == "GUIPrincipal");
		Orden("pulsar OnClick btnRetos");
		Esperar(() => Escena == "Retos" && Estado == "GUIRetos");
	}

	void EntrarEnLigas()
	{
		Orden("pulsar GoLigas");
		Esperar(() => Estado == "GUILigas" && Texto("lbNombreLiga") != "" && Texto("lbTemporada") != "");
		EngineHost.Run(0.5f);
	}

	/// <summary>Los partidos de la jornada en pantalla: local, visitante, goles de cada uno y estado.</summary>
	static List<string[]> Filas()
	{
		return Example.Consola.Buscar("Pagina2Jornada").GetComponentsInChildren<WidgetsPartidoLiga>()
			.Select(w => new[] { w.EquipoIzquierdo.lbNombre.text, w.EquipoDerecho.lbNombre.text, w.EquipoIzquierdo.lbResultado.text,
				w.EquipoDerecho.lbResultado.text, w.lbEstadoPartido.text }).ToList();
	}

	string Nombre(int id)
	{
		return id == IdMio ? Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo
			: (string)LigaServidor["equipos"].First(e => (int?)e["id"] == id)["datosbaseequipo"]["nombreequipo"];
	}


	static bool Visible(string panel)
	{
		return Example.Consola.Buscar(panel + "/pMain") != null;
	}

	/// <summary>Lo que GUIJugarReto guarda al acabar un partido de liga antes de enviarlo (GuardarCifrado): el resultado
	/// cifrado y firmado, en JSON cifrado con CryptoManager en PlayerPrefs "PartidoLigaActual".</summary>
	static void GuardarPartidoPerdido(int idpartido, int idrival, int favor, int contra)
	{
		string clave = PRINOTRA.CryptoManager.GlobalKey;
		Retos.DataSetPartido data = new Retos.DataSetPartido { ganadas = 6, perdidas = 3, golesfavor = favor, golescontra = contra };
		Retos.DatosFinPartido fin = new Retos.DatosFinPartido
		{
			idpartido = idpartido, idtorneo = 1, partido = data, tocacopa = false,
			resultado = PRINOTRA.CryptoManager.Encrypt(string.Format("{0}_{1}:{2}_{3}:{4}", idpartido, favor, contra, 0, 0), clave),
			firma = ComunRed.Md5Sum(string.Format("{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}_{8}:{9}", clave, idrival, Config.Cuenta.idusuario,
				favor, contra, data.ganadas, data.perdidas, idpartido, 0, 0))
		};
		PlayerPrefs.SetString("PartidoLigaActual", PRINOTRA.CryptoManager.Encrypt(JsonWriter.Serialize(fin), clave));
		PlayerPrefs.Save();
	}

	/// <summary>En la página de la jornada, juega los demás partidos y luego va al partido propio (GUISeleccionarRival).</summary>
	void JugarJornadaHastaElRival()
	{
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "COMENZAR JORNADA");
		Orden("pulsar OnJugar");
		Esperar(() => Texto("lbBotonJugar") == "JUGAR JORNADA", 60f);
		Orden("pulsar OnJugar");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
	}

	// La pantalla de ligas: temporada y puesto, la jornada con sus partidos sin jugar; al comenzar la jornada se juegan en
	// pantalla los demás partidos (con el resultado que ya trae el servidor) y la clasificación se recalcula; jugar lleva al
	// rival de la jornada y de ahí a la escena del partido, que lo descarga (ligas/getPartido, un ticket)
	[Fact]
	public void JornadaDeLigaHastaElPartido()
	{
		EnRetos();
		int tickets = (int)Recursos["ticketsactual"];
		EntrarEnLigas();
		Assert.Equal("Liga Ribera", Texto("lbNombreLiga"));
		Assert.Equal("TEMPORADA 1", Texto("lbTemporada"));
		Assert.Equal("1", Texto("lbPosicion"));
		Assert.Equal("0", Texto("lbPuntos"));

		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "COMENZAR JORNADA");
		Assert.Equal("JORNADA 1", Texto("lbJornada"));
		Assert.Equal(3, Filas().Count);
		Assert.All(Filas(), f => Assert.Equal(new[] { "-", "-", "SIN COMENZAR" }, f.Skip(2)));

		Orden("pulsar OnJugar");
		Esperar(() => Texto("lbBotonJugar") == "JUGAR JORNADA", 60f);
		// Los demás partidos acaban con el resultado del servidor; el propio sigue sin jugar
		foreach (JObject c in Calendario[0])
		{
			string[] fila = Filas().Single(f => f[0] == Nombre((int)c["id1"]) && f[1] == Nombre((int)c["id2"]));
			bool mio = (int)c["id1"] == IdMio || (int)c["id2"] == IdMio;
			Assert.Equal(mio ? new[] { "-", "-", "SIN COMENZAR" } : new[] { (string)c["r1"], (string)c["r2"], "FINAL" }, fila.Skip(2));
		}
		// La clasificación del cliente suma esos partidos
		Liga liga = DatosJugador.Jugador.liga;
		foreach (JObject c in Calendario[0].Where(c => (int)c["id1"] != IdMio && (int)c["id2"] != IdMio))
		{
			int r1 = (int)c["r1"], r2 = (int)c["r2"];
			Assert.Equal(r1 > r2 ? 3 : r1 == r2 ? 1 : 0, liga.divisionActual.equipos.Single(e => e.id == (int)c["id1"]).p);
			Assert.Equal(r2 > r1 ? 3 : r1 == r2 ? 1 : 0, liga.divisionActual.equipos.Single(e => e.id == (int)c["id2"]).p);
		}
		Assert.Equal(liga.divisionActual.equipos.IndexOf(liga.GetMio()) + 1, liga.GetMio().posicion);
		Assert.Equal(liga.GetMio().posicion.ToString(), Texto("lbPosicion"));

		Orden("pulsar OnJugar");
		Esperar(() => Estado == "GUISeleccionarRival" && Retos.DetallesRival != null);
		Assert.Equal(1, Retos.IdLiga);
		Assert.Equal(liga.GetRivalActual().datosbaseequipo.nombreequipo, Retos.RivalSeleccionado.datosbaseequipo.nombreequipo);

		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Retos.PartidoJugado != null, 30f);
		Assert.Equal("liga", (string)Servidor.Estado["partidosencurso"].Single()["tipo"]);
		Assert.Equal(tickets - 1, (int)Recursos["ticketsactual"]);
	}

	// Un partido de liga acabado cuyo envío se perdió queda cifrado en PlayerPrefs; al volver a ligas se descifra y se
	// reenvía (getLiga con el resultado): el servidor lo resuelve, avanza la jornada y la pantalla enseña la liga al día
	[Fact]
	public void PartidoDeLigaPerdidoSeRecuperaAlVolver()
	{
		EnRetos();
		EntrarEnLigas();
		JugarJornadaHastaElRival();
		Orden("pulsar GoPlayChallenge");
		Esperar(() => Escena == "JugarReto" && Retos.PartidoJugado != null, 30f);
		int creditos = (int)Recursos["creditos"];

		// El partido acaba 2-1 pero el envío no llega: se vuelve a Retos en la pantalla de ligas
		GuardarPartidoPerdido(Retos.PartidoJugado.idpartido, Retos.RivalSeleccionado.idusuario, 2, 1);
		PlayerPrefs.SetString("StateManager_InitialState", "GUILigas");
		StateManager.Instance.LoadLevel("Retos");
		Esperar(() => Escena == "Retos" && Estado == "GUILigas" && Texto("lbPuntos") == "3", 30f);
		EngineHost.Run(0.5f);

		Assert.False(PlayerPrefs.HasKey("PartidoLigaActual"));
		Assert.Empty(Servidor.Estado["partidosencurso"]);
		Assert.Equal(1, (int)LigaServidor["jornadaactual"]);
		JObject mio = Calendario[0].OfType<JObject>().Single(c => (int)c["id1"] == IdMio || (int)c["id2"] == IdMio);
		Assert.Equal(mio["id1"].Value<int>() == IdMio ? "2-1" : "1-2", mio["r1"] + "-" + mio["r2"]);
		int premio = (int)((int)Servidor.Estado["reglas"]["partido"]["creditosvictoria"] * 1.5f) + 2 * (int)Servidor.Estado["reglas"]["partido"]["creditosgol"];
		Assert.Equal(creditos + premio, (int)Recursos["creditos"]);
		// El último partido en la página de la temporada y la jornada siguiente sin empezar
		Assert.Equal(mio["id1"].Value<int>() == IdMio ? "2 - 1" : "1 - 2", Example.Consola.Buscar("Pagina1Temporada/ultimoPartido")
			.GetComponent<WidgetsPartidoLiga>().EquipoIzquierdo.lbResultado.text);
		Assert.Equal(1, DatosJugador.Jugador.liga.jornadaactual);
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbJornada") == "JORNADA 2" && Texto("lbBotonJugar") == "COMENZAR JORNADA");
	}

	// Fin de temporada como campeón (último partido recuperado): premios de la liga, el tuit se rechaza, recoger da el premio
	// y asciende de división; con las ofertas pendientes, volver a ligas lleva a la escena Oferta, que las enseña
	[Fact]
	public void FinDeTemporadaRecogerAscenderYOfertas()
	{
		EnRetos();
		EntrarEnLigas();
		// La temporada va por la última jornada: el jugador ganó todos sus partidos 3-0, el último acabó 2-0 sin enviarse
		int ultima = Calendario.Count - 1;
		for (int j = 0; j < ultima; j++)
			foreach (JObject c in Calendario[j])
			{
				if ((int)c["id1"] == IdMio) { c["r1"] = 3; c["r2"] = 0; }
				if ((int)c["id2"] == IdMio) { c["r1"] = 0; c["r2"] = 3; }
				c["jugado"] = true;
			}
		LigaServidor["jornadaactual"] = ultima;
		JObject final = Calendario[ultima].OfType<JObject>().Single(c => (int)c["id1"] == IdMio || (int)c["id2"] == IdMio);
		int idRival = (int)final["id1"] == IdMio ? (int)final["id2"] : (int)final["id1"];
		int idusuarioRival = (int)LigaServidor["equipos"].First(e => (int?)e["id"] == idRival)["jugador"]["idusuario"];
		((JArray)Servidor.Estado["partidosencurso"]).Add(new JObject { ["idpartido"] = 9001, ["tipo"] = "liga", ["idrival"] = idusuarioRival, ["jornada"] = ultima });
		GuardarPartidoPerdido(9001, idusuarioRival, 2, 0);
		Orden("pulsar OnVolver");
		Esperar(() => Estado == "GUIRetos");
		EntrarEnLigas();
		Esperar(() => Texto("lbPuntos") == "15");
		Assert.Equal("1", Texto("lbPosicion"));
		Assert.Equal(2, DatosJugador.Jugador.liga.ofertaspendientes.Count);
		Assert.All(DatosJugador.Jugador.liga.ofertaspendientes, o => Assert.Equal("Primera División", o.nombredivision));

		// Tabla de premios: una fila por rango de posiciones
		Orden("pulsar OnPremios Pagina1Temporada");
		Esperar(() => Texto("lbTitulo") == "PREMIOS DE LA LIGA");
		WidetsPremioLiga[] filas = Example.Consola.Buscar("pnPremios").GetComponentsInChildren<WidetsPremioLiga>();
		Assert.Equal(new[] { "1º", "2º - 3º", "4º - 5º", "6º" }, filas.Select(f => f.lbPosiciones.text));
		Assert.True(filas[0].goAscenso.activeSelf);
		Assert.True(filas[3].goDescenso.activeSelf);
		Orden("pulsar OnCerrar pnPremios");
		Esperar(() => Example.Consola.Buscar("pnPremios") == null);

		// Compartir en Twitter y en Facebook: los sustitutos rechazan el inicio de sesión
		Orden("pulsar OnTwitter");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("TWITTER", TextoEn("MensajeBasico/pMain", "lbTitulo"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => !Visible("MensajeBasico"));
		Orden("pulsar OnFacebook");
		Esperar(() => Visible("MensajeBasico"));
		Assert.Equal("FACEBOOK", TextoEn("MensajeBasico/pMain", "lbTitulo"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => !Visible("MensajeBasico"));

		// Recoger: el panel con el puesto y el premio, y el premio animado
		Orden("pulsar OnNextPage Paginas");
		Esperar(() => Texto("lbBotonJugar") == "RECOGER RECOMPENSAS");
		int escudos = (int)Recursos["escudos"], creditos = (int)Recursos["creditos"], fama = (int)Recursos["fama"];
		Orden("pulsar OnJugar");
		Esperar(() => Example.Consola.Buscar("pnRecogerRecompensas") != null);
		Assert.Equal("FIN DE LIGA", Texto("lbTitulo"));
		Assert.Equal("+5", Texto("lbEscudos"));
		Assert.Equal("+1,000", Texto("lbDinero"));
		Orden("pulsar OnRecoger");
		Esperar(() => Visible("MensajeRecompensas"));
		// 5 escudos del premio, más los de cada nivel que suba con la fama del premio (100)
		int antes, despues, a, b;
		Reglas.Nivel(Servidor.Estado, fama, out antes, out a, out b);
		Reglas.Nivel(Servidor.Estado, fama + 100, out despues, out a, out b);
		Assert.Equal(escudos + 5 + (despues - antes) * (int)Servidor.Estado["reglas"]["escudosnivel"], (int)Recursos["escudos"]);
		Assert.Equal(creditos + 1000, (int)Recursos["creditos"]);
		Assert.Equal(1, (int)LigaServidor["iddivision"]);
		Assert.Equal("Primera División", (string)LigaServidor["nombredivision"]);
		Assert.Equal(2, (int)LigaServidor["temporada"]);
		Assert.Equal(0, (int)LigaServidor["jornadaactual"]);

		// Las ofertas siguen pendientes: al volver a entrar se va a elegirlas
		Orden("pulsar OnVolver");
		Esperar(() => Estado == "GUIRetos");
		Orden("pulsar GoLigas");
		Esperar(() => Escena == "Oferta", 30f);
		Esperar(() => Estado == "GUIEquipoInicial" && Texto("LabelEquipoDivision").EndsWith("Primera División"));
		Assert.Equal(2, LigaServidor["ofertaspendientes"].Count());
	}

	// Abandonar la liga (tras confirmarlo) empieza otra temporada en el servidor y la pantalla la enseña
	[Fact]
	public void AbandonarLaLiga()
	{
		EnRetos();
		EntrarEnLigas();
		Orden("pulsar OnAbandonar Pagina1Temporada");
		Esperar(() => Visible("MensajeBasico"));
		Orden("pulsar OnAceptar MensajeBasico");
		Esperar(() => Texto("lbTemporada") == "TEMPORADA 2");
		Assert.Equal(2, (int)LigaServidor["temporada"]);
		Assert.Equal(2, DatosJugador.Jugador.liga.temporada);
	}

	/// <summary>Una liga de dos jornadas con los equipos dados (puntos, goles a favor, en contra); el 2 es el del jugador.</summary>
	static Liga LigaDePrueba(params int[][] puntosGaGc)
	{
		Liga liga = new Liga { idliga = 1, idmidivision = 1, idmiequipo = 2, totaljornadas = 2, divisiones = new List<Liga.Division>() };
		Liga.Division d = new Liga.Division { iddivision = 1, equipos = new List<EquipoLiga>(), premios = new List<PremioLiga>() };
		for (int i = 0; i < puntosGaGc.Length; i++)
			d.equipos.Add(new EquipoLiga { id = i + 1, p = puntosGaGc[i][0], ga = puntosGaGc[i][1], gc = puntosGaGc[i][2], datosbaseequipo = new DatosBaseEquipo() });
		liga.divisiones.Add(d);
		liga.partidos = new List<List<PartidoLiga>> { new List<PartidoLiga> { new PartidoLiga(2, 1), new PartidoLiga(3, 4) }, new List<PartidoLiga> { new PartidoLiga(1, 4), new PartidoLiga(3, 2) } };
		DatosJugador.Jugador.liga = liga;
		liga.PreprocesarJornadas();
		return liga;
	}

	// Clasificación: puntos, luego diferencia de goles, luego goles a favor; a igualdad total, el equipo del jugador delante
	[Fact]
	public void ClasificacionPorPuntosGolaverageYGoles()
	{
		Liga liga = LigaDePrueba(new[] { 3, 3, 3 }, new[] { 3, 2, 2 }, new[] { 3, 3, 1 }, new[] { 4, 0, 0 }, new[] { 3, 2, 2 });
		liga.CalcularPosiciones();
		Assert.Equal(new[] { 4, 3, 1, 2, 5 }, liga.divisionActual.equipos.Select(e => e.id));
		Assert.Equal(4, liga.GetMio().posicion);
	}

	// Avance de jornada: el partido propio se apunta con el marcador (de local o visitante), suma a la clasificación, la
	// jornada avanza, llegan el próximo rival y las ofertas; tras la última jornada quedan los premios pendientes
	[Fact]
	public void AvanceDeJornadaYFinDeLiga()
	{
		Liga liga = LigaDePrueba(new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 0, 0 });
		liga.partidos[0][1].r1 = 1;
		liga.partidos[0][1].Finalizar();
		Retos.Rival rival = new Retos.Rival { nombre = "Rival" };
		liga.AvanzarJornada(2, 0, new Liga.DatosAvanceJornada { proximorival = rival, resultados = new Dictionary<string, PartidoLiga[]>() });
		Assert.Equal(1, liga.jornadaactual);
		Assert.Equal("2-0", liga.partidos[0][0].r1 + "-" + liga.partidos[0][0].r2);
		Assert.Equal(EEstadoPartidoLiga.Finalizado, liga.partidos[0][0].estado);
		Assert.Equal(new[] { 2, 3, 4, 1 }, liga.divisionActual.equipos.Select(e => e.id));
		Assert.Same(rival, liga.proximorival);
		Assert.False(liga.premiospendientes);

		// Última jornada, de visitante -> fin de liga
		liga.AvanzarJornada(2, 1, new Liga.DatosAvanceJornada { ofertas = new List<Liga.OfertaEquipo> { new Liga.OfertaEquipo() } });
		Assert.True(liga.LigaAcabada);
		Assert.True(liga.premiospendientes);
		Assert.Single(liga.ofertaspendientes);
		Assert.Equal(6, liga.GetMio().p);
		Assert.Equal("1-2", liga.partidos[1][0].r1 + "-" + liga.partidos[1][0].r2);
	}

	// Ascensos y descensos (PremioLiga.ascensodescenso sobre la escalera liga.divisiones): ascenso1 sube una, ascenso2 dos,
	// descenso baja una, nada se queda; nunca por encima de la primera ni por debajo de la última
	[Fact]
	public void AscensosYDescensos()
	{
		JObject liga = new JObject
		{
			["iddivision"] = 2,
			["divisiones"] = new JArray(new JObject { ["iddivision"] = 1 }, new JObject { ["iddivision"] = 2 }, new JObject { ["iddivision"] = 3 })
		};
		Func<string, int> tras = a => (int)AreaLigas.DivisionTras(liga, a)["iddivision"];
		Assert.Equal(1, tras("ascenso1"));
		Assert.Equal(1, tras("ascenso2"));
		Assert.Equal(3, tras("descenso"));
		Assert.Equal(2, tras("nada"));
		liga["iddivision"] = 3;
		Assert.Equal(1, tras("ascenso2"));
		Assert.Equal(3, tras("descenso"));
	}
}
