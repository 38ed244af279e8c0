/// <summary>
/// Describes a language by locale, ISO locale and display name. Two instances are equal when their
/// locale strings match. ToString returns the name, and the hash code comes from the base object.
/// </summary>
public class Idioma
{
    public Idioma()
    {
    }

    public string locale { get; set; }

    public string locale_iso { get; set; }

    public string name { get; set; }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        Idioma i = obj as Idioma;
        if (i == null)
        {
            return false;
        }
        return this.locale == i.locale;
    }

    public override string ToString()
    {
        return this.name;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
