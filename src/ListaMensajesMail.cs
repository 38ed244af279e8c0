using System;
using System.Collections.Generic;
public class ListaMensajesMail
{
    public List<MensajeMail> mensajes;
    public List<MensajeMailRecarga> mensajesrecarga;

    public ListaMensajesMail()
    {
        this.mensajes = new List<MensajeMail>();
    }

    public List<MensajeMail> GetMensajesCategoria(CategoriasMensajesMail categoria)
    {
        List<MensajeMail> b = new List<MensajeMail>();
        foreach (MensajeMail mensaje in this.mensajes)
        {
            if (mensaje.categoria == (int)categoria)
            {
                b.Add(mensaje);
            }
        }
        return b;
    }

    public int GetCuentaMensajes()
    {
        return this.GetCuentaMensajes(null);
    }

    public int GetCuentaMensajes(CategoriasMensajesMail? categoria)
    {
        if (categoria == null)
        {
            return this.mensajes.Count;
        }
        int b = 0;
        foreach (MensajeMail mensaje in this.mensajes)
        {
            if (mensaje.categoria == (int)categoria.Value)
            {
                b++;
            }
        }
        return b;
    }

    public int GetCuentaMensajesRecarga()
    {
        return this.mensajesrecarga.Count;
    }

    public int GetCuentaMensajesSinLeer()
    {
        return GetCuentaMensajesSinLeer(null);
    }

    public int GetCuentaMensajesTotalesSinLeer()
    {
        return GetCuentaMensajesSinLeer(null) + GetCuentaMensajesRecarga();
    }

    public int GetCuentaMensajesSinLeer(CategoriasMensajesMail? categoria)
    {
        int num = 0;
        foreach (MensajeMail mensaje in this.mensajes)
        {
            if (!mensaje.leido)
            {
                if(categoria == null || mensaje.categoria == (int)categoria)
                    num++;
            }
        }
        return num;
    }

    public void Remove(MensajeMail msg)
    {
        this.mensajes.Remove(msg);
    }

    public void Remove(CategoriasMensajesMail? categoria)
    {
        if (categoria == null)
            mensajes.Clear();
        else
            mensajes.RemoveAll(mail => mail.categoria == (int)categoria.Value);
    }

    public void RemoveRecargas(List<string> idsSolicitudes,List<string> idsRecargas)
    {
        mensajesrecarga.RemoveAll(obj => idsSolicitudes.Contains(obj.id) || idsRecargas.Contains(obj.id));
    }
}
