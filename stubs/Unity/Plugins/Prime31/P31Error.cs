// Stand-in for Prime31's P31Error (Prime31 plugins): the error object the Facebook events carry.
using System.Collections.Generic;

public class P31Error
{
    public string message;
    public string domain;
    public int code;
    public Dictionary<string, object> userInfo;

    public P31Error() { }

    public P31Error(string message)
    {
        this.message = message;
    }

    public override string ToString()
    {
        return string.Format("<P31Error> code: {0}, domain: {1}, message: {2}", code, domain, message);
    }
}
