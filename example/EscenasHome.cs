// The scene table's "Home" scene, completed for its screens: the home's gift boxes with their HUD, the mail badge,
// the special offer, the pack offer and the promo banner under GUIPrincipal; the prefabs of the mail rows,
// mission rows and photo album; the news state (GUINews) that the options menu opens.
using System;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Home: the scene of Escenas.Home() plus what its screens' prefabs and widgets hold.</summary>
        static void EscenaHome()
        {
            Home();
            // GameObject.Find sees only active objects. The StateManager root is active but its
            // state children are not, so the states are fetched with Hijo.
            GameObject sm = GameObject.Find("StateManager");
            if (sm == null) return;

            GameObject principal = Hijo(sm, "GUIPrincipal");
            if (principal != null)
            {
                Component gp = principal.GetComponent(Tipo("GUIPrincipal"));
                AvisoMail(principal, gp);
                PaqueteRegalo(principal);
                Objeto("OfertaEspecial", principal, Tipo("EfectosOfertaEspecial"));
                OfertaPacks(principal);
                Objeto("BannerPromo", principal, Tipo("GUIBannerPromo"));
            }

            GameObject mail = Hijo(sm, "GUIMail");
            if (mail != null)
            {
                // La casilla de cada recarga empieza sin marcar
                GameObject pm = (GameObject)Valor(mail.GetComponent(Tipo("GUIMail")), "PrefabMail");
                Component mmc = pm != null ? pm.GetComponent(Tipo("MensajeMailController")) : null;
                UICheckbox cb = (UICheckbox)Valor(mmc, "cbAceptarSolicitud");
                if (cb != null)
                {
                    cb.startsChecked = false;
                    cb.isChecked = false;
                }
                // "Marcar todas" de las recargas: su casilla llama a OnMarcarTodos(marcada)
                GameObject botones = (GameObject)Valor(mail.GetComponent(Tipo("GUIMail")), "btnsRecarga");
                UICheckbox todas = Objeto("cbMarcarTodos", botones, typeof(UICheckbox)).GetComponent<UICheckbox>();
                todas.startsChecked = false;
                todas.eventReceiver = mail;
                todas.functionName = "OnMarcarTodos";
            }

            GameObject misiones = Hijo(sm, "GUIMisiones");
            if (misiones != null)
            {
                // Cada fila de misión: su MisionListada (título, texto, recompensas) con su etiqueta
                GameObject fila = Prefab(misiones, "PrefabMision", Tipo("MisionListada"));
                if (fila != null)
                {
                    Objeto("Label", fila, typeof(UILabel));
                    // Tres casillas de objetos/materiales en el bloque de recompensas
                    object widgets = Valor(fila.GetComponent(Tipo("MisionListada")), "widgets");
                    // Exactly three item slots are made, replacing whatever wgItems held.
                    Lista((Component)Valor(widgets, "widgetsRecompensas"), "wgItems", 3);
                }
            }

            GameObject fotos = Hijo(sm, "GUIPhotos");
            if (fotos != null)
            {
                // El álbum: páginas de 6 fotos, cada una con su miniatura remota
                Component gph = fotos.GetComponent(Tipo("GUIPhotos"));
                // This creates PageController only if it is still null, then reads it back.
                Campos(gph, "PageController");
                Component pc = (Component)Valor(gph, "PageController");
                Poner(pc, "ElementsPerPage", 6);
                Objeto("Miniatura", (GameObject)Valor(pc, "ElementPrefab"), Tipo("UIRemoteTexture"));
                Objeto("Foto", (GameObject)Valor(gph, "pnDetalleFotos"), Tipo("UIRemoteTexture"));
            }

            EstadoNoticias(sm);
        }

        /// <summary>The news state (GUINews) in that StateManager: a table of news rows and banner rows, each with
        /// its AccionesNoticia.</summary>
        static void EstadoNoticias(GameObject sm)
        {
            GameObject news = Estado(sm, "GUINews");
            if (news == null) return;
            GameObject noticia = Prefab(news, "PrefabNoticia", Tipo("AccionesNoticia"));
            // Sus textos e imagen, como los llevaba el prefab
            UnityEngine.Object.Destroy(noticia);
            // Prefab attaches only one class, so its object is replaced by one carrying both
            // classes. Destroy waits until the frame ends, so the old object's parent, the Prefabs
            // holder, can still be read here.
            noticia = Objeto("PrefabNoticia", noticia.transform.parent.gameObject, Tipo("AccionesNoticia"), Tipo("WidgetsNoticia"));
            // Prefab had stored the destroyed object in this field, so the field is pointed at the
            // new one.
            Poner(news.GetComponent(Tipo("GUINews")), "PrefabNoticia", noticia);
            Campos(noticia.GetComponent(Tipo("WidgetsNoticia")), "texImagen");
            GameObject banner = Prefab(news, "PrefabBanner", Tipo("AccionesNoticia"));
            Objeto("Imagen", banner, Tipo("UIRemoteTexture"));
        }

        /// <summary>The mail badge: the blinking button sprite, the bubble and its number label.</summary>
        static void AvisoMail(GameObject principal, Component gp)
        {
            Type tipo = Tipo("EfectosMailPrincipal");
            if (tipo == null) return;
            // Sus piezas primero, luego el componente que las usa (sin los objetos de relleno del motor)
            GameObject go = Objeto("EfectosMail", principal);
            GameObject boton = Objeto("anBoton", go, typeof(TweenAlpha));
            Objeto("Sprite", boton, typeof(UISprite));
            GameObject burbuja = Objeto("anBurbuja", go, typeof(TweenScale));
            GameObject etiqueta = Objeto("goLabelBurbuja", burbuja, typeof(TweenScale));
            Objeto("lbBurbuja", etiqueta, typeof(UILabel));
            // AddComponent does not go through Objeto, so only the fields set with Poner below are
            // filled.
            Component em = go.AddComponent(tipo);
            Poner(em, "anBoton", boton.GetComponent<TweenAlpha>());
            Poner(em, "anBurbuja", burbuja.GetComponent<TweenScale>());
            Poner(em, "goLabelBurbuja", etiqueta);
            Poner(gp, "EfectosMail", em);
        }

        /// <summary>The gift box prefab (its "abriendose" and "temblor" clips) and the HUD prefab that opens it.</summary>
        static void PaqueteRegalo(GameObject principal)
        {
            Type tipo = Tipo("PaqueteRegalo");
            GameObject caja = Prefab(principal, "PrefabRegalo", tipo);
            if (caja == null) return;
            Animation anim = caja.AddComponent<Animation>();
            // These are empty clips carrying only a length: 1 s for opening and 0.5 s for the
            // shake.
            anim.AddClip(new AnimationClip { length = 1f }, "abriendose");
            anim.AddClip(new AnimationClip { length = 0.5f }, "temblor");
            // The HUD prefab sits in the same inactive Prefabs holder as the box.
            GameObject hud = Objeto("PrefabHud", caja.transform.parent.gameObject, Tipo("HudRegaloHome"));
            Poner(caja.GetComponent(tipo), "PrefabHud", hud);
        }

        /// <summary>The home's pack offer: a grid of pack rows (StorePackView), the pack-bought panel and effect.</summary>
        static void OfertaPacks(GameObject principal)
        {
            Type tipo = Tipo("OffertaHome");
            if (tipo == null) return;
            GameObject go = Objeto("OfertaPacks", principal, tipo);
            GameObject pack = Prefab(go, "PackItemPrefab", Tipo("StorePackView"));
            Component vista = pack.GetComponent(Tipo("StorePackView"));
            // Each pack row gets four remote textures.
            Lista(vista, "RemoteTextures", 4);
            Poner(vista, "DragPanelContents", pack.AddComponent<UIDragPanelContents>());
            // La pantalla de pack comprado, oculta hasta la compra, y su efecto (como en la tienda de packs)
            EfectoPack(go, "PrefabPackBought");
            ((GameObject)Valor(go.GetComponent(tipo), "PanelPackBought")).SetActive(false);
        }

        /// <summary>The value of a field of a scene component (null when there is none).</summary>
        static object Valor(object obj, string campo)
        {
            if (obj == null) return null;
            // Only public instance fields are read, so a private field reads as null.
            System.Reflection.FieldInfo f = obj.GetType().GetField(campo);
            return f != null ? f.GetValue(obj) : null;
        }

        /// <summary>A child (active or not) of a scene object, by name.</summary>
        static GameObject Hijo(GameObject padre, string nombre)
        {
            // Transform.Find also returns inactive children, which GameObject.Find does not.
            Transform t = padre.transform.Find(nombre);
            return t != null ? t.gameObject : null;
        }
    }
}
