// Stand-in for the game's server: the reply script, messages written in a readable text form and built into the
// project's own proto classes.
//   on <request id> [<request message>]          what follows answers this request id (a folder of scripts: the
//                                                answers of every file, in file name order)
//   on <request id> <request message> { field: value }   ... only the requests whose (scalar) fields have these values
//   reply <id> <message> { field: value  sub { ... }  list: 1  list: 2 }
//   push <id> <message> { ... } [after <seconds>]   sent on the PvP connection, whichever connection the request
//                                                came on (the server's own news: a match found, the fight's turns)
//   drop [after <seconds>]                       this request drops the pushes still waiting (a cancelled match)
//   close [after <seconds>]                      the PvP server closes the client's connection (its waiting pushes go)
//   then                                         the replies after it answer the next request of this 'on', those
//                                                after the last 'then' every later one (sweep all: 'reply ...
//                                                then reply 66 S2CWipeOut { success: false }', the entries run out)
//   change <id> <message> { ... }                changes the reply <id> that an earlier file listed for this request:
//                                                a field is set, a sub-message changed in place, a repeated field
//                                                added to, and 'list <n> { ... }' changes its element n (a folder of
//                                                the sample's links plus a login_*.txt: the sample player, another level)
// A repeated field is written once per element; enums by name; strings in double quotes; '#' starts a comment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using ProtoBuf;

public class Reply
{
    public int Id;
    public ProtoMessage Message;
    public ProtoMessage When;                  // the request fields this reply waits for (null: any request)
    public List<FieldInfo> WhenFields;
    public bool Push;                          // sent on the PvP connection
    public float After;                        // seconds after the request
    public bool Drop;                          // 'drop': no message, the waiting pushes go
    public bool Close;                         // 'close': no message, the PvP connection is closed
    public int Answer;                         // which answer of its 'on' (the 'then's before it)
    public int[] Asked;                        // its 'on''s requests so far and its last answer (shared by its replies)

    public bool Answers(ProtoMessage request)
    {
        if (When == null)
        {
            return true;
        }
        foreach (FieldInfo field in WhenFields)
        {
            if (request == null || !Equals(field.GetValue(When), field.GetValue(request)))
            {
                return false;
            }
        }
        return true;
    }
}

public class ReplyScript
{
    public readonly Dictionary<int, Type> RequestTypes = new Dictionary<int, Type>();
    public readonly Dictionary<int, List<Reply>> Replies = new Dictionary<int, List<Reply>>();

    readonly List<string> Tokens_ = new List<string>();
    int Pos_;

    // A file, or a folder whose *.txt files are read in name order as one script.
    public static ReplyScript Load(string path)
    {
        ReplyScript script = new ReplyScript();
        string[] files = Directory.Exists(path) ? Directory.GetFiles(path, "*.txt") : new[] { path };
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            script.Tokenize(File.ReadAllText(file));
        }
        int request = -1;
        ProtoMessage when = null;
        List<FieldInfo> whenFields = null;
        int[] asked = null;
        while (script.Pos_ < script.Tokens_.Count)
        {
            string word = script.Next();
            if (word == "on")
            {
                request = int.Parse(script.Next());
                if (!script.Replies.ContainsKey(request))
                {
                    script.Replies[request] = new List<Reply>();
                }
                if (script.Peek() != null && script.Peek() != "on" && script.Peek() != "reply" && script.Peek() != "push" && script.Peek() != "drop" && script.Peek() != "close" && script.Peek() != "change")
                {
                    script.RequestTypes[request] = MessageType(script.Next());
                }
                when = null;
                whenFields = null;
                asked = new int[2];
                if (script.Peek() == "{")
                {
                    script.Next();
                    when = (ProtoMessage)Activator.CreateInstance(script.RequestTypes[request]);
                    whenFields = new List<FieldInfo>();
                    script.ReadFields(when, whenFields);
                }
            }
            else if ((word == "reply" || word == "push" || word == "drop" || word == "close") && request >= 0)
            {
                Reply reply = new Reply();
                reply.Push = word != "reply";
                reply.Drop = word == "drop";
                reply.Close = word == "close";
                if (word == "reply" || word == "push")
                {
                    reply.Id = int.Parse(script.Next());
                    reply.Message = (ProtoMessage)Activator.CreateInstance(MessageType(script.Next()));
                    script.Expect("{");
                    script.ReadFields(reply.Message);
                }
                if (script.Peek() == "after")
                {
                    script.Next();
                    reply.After = float.Parse(script.Next(), CultureInfo.InvariantCulture);
                }
                reply.When = when;
                reply.WhenFields = whenFields;
                reply.Asked = asked;
                reply.Answer = asked[1];
                script.Replies[request].Add(reply);
            }
            else if (word == "then" && request >= 0)
            {
                asked[1]++;
            }
            else if (word == "change" && request >= 0)
            {
                int id = int.Parse(script.Next());
                script.Next();
                script.Expect("{");
                script.ReadFields(script.Replies[request].FindLast(r => r.Id == id && r.Message != null).Message, null, true);
            }
            else
            {
                throw new FormatException("reply script: unexpected '" + word + "'");
            }
        }
        return script;
    }

    /// <summary>Reads one message of the given type, written in the text form, from a file.</summary>
    public static ProtoMessage LoadMessage(string path, string typeName)
    {
        ReplyScript script = new ReplyScript();
        script.Tokenize("{ " + File.ReadAllText(path) + " }");
        ProtoMessage msg = (ProtoMessage)Activator.CreateInstance(MessageType(typeName));
        script.Expect("{");
        script.ReadFields(msg);
        return msg;
    }

    public static Type MessageType(string name)
    {
        Type type = typeof(ProtoMessage).Assembly.GetType("proto." + name.Replace('.', '+'));
        if (type == null)
        {
            throw new FormatException("reply script: no message proto." + name);
        }
        return type;
    }

    void Tokenize(string text)
    {
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (char.IsWhiteSpace(c))
            {
                i++;
            }
            else if (c == '#')
            {
                while (i < text.Length && text[i] != '\n')
                {
                    i++;
                }
            }
            else if (c == '{' || c == '}' || c == ':')
            {
                Tokens_.Add(c.ToString());
                i++;
            }
            else if (c == '"')
            {
                StringBuilder sb = new StringBuilder("\"");
                for (i++; i < text.Length && text[i] != '"'; i++)
                {
                    sb.Append(text[i] == '\\' && i + 1 < text.Length ? text[++i] : text[i]);
                }
                Tokens_.Add(sb.ToString());
                i++;
            }
            else
            {
                int start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && "{}:#\"".IndexOf(text[i]) < 0)
                {
                    i++;
                }
                Tokens_.Add(text.Substring(start, i - start));
            }
        }
    }

    string Peek()
    {
        return Pos_ < Tokens_.Count ? Tokens_[Pos_] : null;
    }

    string Next()
    {
        if (Pos_ >= Tokens_.Count)
        {
            throw new FormatException("reply script: unexpected end");
        }
        return Tokens_[Pos_++];
    }

    void Expect(string token)
    {
        string t = Next();
        if (t != token)
        {
            throw new FormatException("reply script: '" + token + "' expected, found '" + t + "'");
        }
    }

    void ReadFields(object msg, List<FieldInfo> written = null, bool change = false)
    {
        for (string name = Next(); name != "}"; name = Next())
        {
            FieldInfo field = FindField(msg.GetType(), name);
            if (written != null)
            {
                written.Add(field);
            }
            Type type = field.FieldType;
            IList list = null;
            if (typeof(IList).IsAssignableFrom(type) && type != typeof(byte[]))
            {
                list = (IList)field.GetValue(msg);
                type = type.GetGenericArguments()[0];
            }
            if (change && list != null && Peek() != "{" && Peek() != ":")
            {
                object element = list[int.Parse(Next())];
                Expect("{");
                ReadFields(element, null, true);
                continue;
            }
            object value;
            if (change && list == null && Peek() == "{" && field.GetValue(msg) != null)
            {
                Next();
                ReadFields(field.GetValue(msg), null, true);
                continue;
            }
            if (Peek() == "{")
            {
                Next();
                value = Activator.CreateInstance(type);
                ReadFields(value);
            }
            else
            {
                Expect(":");
                value = Convert(Next(), type);
            }
            if (list != null)
            {
                list.Add(value);
            }
            else
            {
                field.SetValue(msg, value);
            }
        }
    }

    static FieldInfo FindField(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (string candidate in new[] { name, name + "_" })
            {
                FieldInfo field = t.GetField(candidate, flags);
                if (field != null && Attribute.IsDefined(field, typeof(ProtoMemberAttribute)))
                {
                    return field;
                }
            }
        }
        throw new FormatException("reply script: " + type.Name + " has no field " + name);
    }

    static object Convert(string token, Type type)
    {
        if (type == typeof(string))
        {
            return token.StartsWith("\"") ? token.Substring(1) : token;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, token);
        }
        if (type == typeof(bool))
        {
            return bool.Parse(token);
        }
        return System.Convert.ChangeType(token, type, CultureInfo.InvariantCulture);
    }
}
