/*
 * Parses the text commands of a line-based protocol by matching prefixes. GetType sorts a command
 * into a permission class. GetAction maps it to a numbered Action, and GetData strips the matched
 * prefix to leave its payload. GetDataKey, GetDataValue and ElementAt then split that payload on
 * "::" separators. Each classifier is an ordered chain of StartsWith tests that returns at the
 * first hit, so a longer prefix has to be tested before any shorter prefix it begins with. All
 * members are static and keep no state.
 */
using System;
using System.Collections.Generic;

namespace RCFgui_Test
{
    public class Protocol
    {
        /// <summary>
        /// Permission class chosen by GetType; read is the fallback for anything that no test
        /// matches.
        /// </summary>
        public enum CommandType
        {
            read,
            write,
            admin,
            super,
            http,
            allow,
        }
        /// <summary>
        /// Explicit int values let a code be cast to and from a number; unknown (-1) is what
        /// GetAction gives for empty or unmatched input.
        /// </summary>
        public enum Action : int
        {
            unknown = -1,
            id = 0,
            version = 1,
            context = 2,
            radio = 3,
            frequency = 4,
            smeter = 5,
            buttons = 6,
            dropdowns = 7,
            sliders = 8,
            button = 9,
            dropdown = 10,
            slider = 11,
            list = 12,
            range = 13,
            memories = 100,
            logs = 101,
            setlogin = 200,
            setfreq = 201,
            setfreqb = 202,
            setband = 203,
            setbutn = 204,
            setdpdw = 205,
            setsldr = 206,
            setmsg = 207,
            sendstringtoradio = 208,
            help = 300,
            protocol = 301,
            exit = 302,
            cantune = 303,
            verifytune = 304,
            chat = 305,
            heartbeat = 306,
            http = 307,
            ping = 308,
            auth = 400,
            savemem = 500,
            clearmem = 501,
            clearchat = 502,
            disable = 503,
            enable = 504,
            chat_to_admins = 505,
            chat_to_members = 506,
            chat_to_member = 507,
            tune = 600,
            free = 601,
            activate_slot = 700,
            get_dxspots = 800,
            requestTX = 309,
            requestCLUB = 310,
        }

        //these are the commands that you send to the server...
        public static CommandType GetType(string command)
        {
            //write

            if (command.StartsWith("str::"))
                return CommandType.write;

            // Nothing is trimmed in GetType, so a leading tab or newline makes every prefix miss
            // and the command falls through to read. A null command throws NullReferenceException
            // at the first StartsWith. This prefix has no trailing "::", so it also catches
            // "post::frequencyb::..." as write.
            if (command.StartsWith("post::frequency"))
                return CommandType.write;

            if (command.StartsWith("post::band::"))
                return CommandType.write;

            if (command.StartsWith("post::button::"))
                return CommandType.write;

            if (command.StartsWith("post::dropdown::"))
                return CommandType.write;

            if (command.StartsWith("post::slider::"))
                return CommandType.write;

            if (command.StartsWith("post::message::"))
                return CommandType.write;

            //admin

            if (command.StartsWith("post::chat::/savemem "))
                return CommandType.admin;

            // Tested before the shorter "/clear" prefix; both give admin here, but GetAction and
            // GetData depend on the same order to tell them apart.
            if (command.StartsWith("post::chat::/clearmem"))
                return CommandType.admin;

            if (command.StartsWith("post::chat::/clear"))
                return CommandType.admin;

            if (command.StartsWith("post::chat::/disable"))
                return CommandType.admin;

            if (command.StartsWith("post::chat::/enable"))
                return CommandType.admin;

            //super

            if (command.StartsWith("post::chat::/tune"))
                return CommandType.super;

            if (command.StartsWith("post::chat::/free"))
                return CommandType.super;

            //allow

            if (command.StartsWith("login "))
                return CommandType.allow;

            if (command.StartsWith("set protocol "))
                return CommandType.allow;

            if (command.StartsWith("post::heartbeat::"))
                return CommandType.allow;

            if (command.StartsWith("post::check::cantune"))
                return CommandType.allow;

            // Unlike the "post::check::cantune" test above, this verify form is classed as write.
            if (command.StartsWith("post::verify::cantune"))
                return CommandType.write;

            //http protocol...
            if (command.ToUpper().Contains(" HTTP/1.1") && command.ToUpper().StartsWith("GET "))
                return CommandType.http;

            // The HTTP test upper-cases the command, so a lower-case "get /x http/1.1" also
            // counts. Anything left over, including ordinary chat and "get ..." queries, is read.
            return CommandType.read;
        }
        /// <summary>
        /// Trims the command, then walks an ordered prefix chain and returns the first matching
        /// Action, or unknown.
        /// </summary>
        public static Action GetAction(string command)
        {
            // Only carriage return, newline and tab are trimmed, from both ends; spaces stay, so "
            // get id" comes out as unknown.
            char[] trimcharacters = {'\r', '\n', '\t'};

            command = command.Trim(trimcharacters);

            if (command.StartsWith("post::chat::/savemem "))
                return Action.savemem;

            // Must precede "/clear", which is a prefix of "/clearmem"; with the order swapped,
            // clearmem commands would return clearchat.
            if (command.StartsWith("post::chat::/clearmem"))
                return Action.clearmem;

            if (command.StartsWith("post::chat::/clear"))
                return Action.clearchat;

            if (command.StartsWith("post::chat::/disable"))
                return Action.disable;

            if (command.StartsWith("post::chat::/enable"))
                return Action.enable;

            if (command.StartsWith("post::chat::/tune"))
                return Action.tune;

            if (command.StartsWith("post::chat::/free"))
                return Action.free;

            // "/pm:" is tested before "/a" and "/m". Those two carry no trailing space here, so
            // any chat line whose text starts with /a or /m, such as "post::chat::/about", gives
            // chat_to_admins or chat_to_members.
            if (command.StartsWith("post::chat::/pm:"))
                return Action.chat_to_member;

            if (command.StartsWith("post::chat::/a"))
                return Action.chat_to_admins;

            if (command.StartsWith("post::chat::/m"))
                return Action.chat_to_members;

            // Every chat line not caught above is plain chat, so the HTTP and other tests below
            // never see a chat command.
            if (command.StartsWith("post::chat::"))
                return Action.chat;

            //http protocol
            if (command.ToUpper().Contains(" HTTP/1.1") && command.ToUpper().StartsWith("GET "))
                return Action.http;

            if (command.StartsWith("str::"))
                return Action.sendstringtoradio;

            

            if (command.StartsWith("post::activate::slot"))
                return Action.activate_slot;

            if (command.StartsWith("get id"))
                return Action.id;
            
            if (command.StartsWith("get version"))
                return Action.version;

            if (command.StartsWith("get help"))
                return Action.help;
            
            if (command.StartsWith("exit"))
                return Action.exit;

            if (command.StartsWith("login "))
                return Action.setlogin;

            if (command.StartsWith("set protocol "))
                return Action.protocol;
            
            if (command.StartsWith("post::heartbeat::"))
                return Action.heartbeat;

            if (command.StartsWith("post::check::cantune"))
                return Action.cantune;

            if (command.StartsWith("post::verify::cantune"))
                return Action.verifytune;

            // "post::frequencyb::" does not start with "post::frequency::", because the b sits
            // where the first colon would be, so these two tests can come in either order.
            if (command.StartsWith("post::frequency::"))
                return Action.setfreq;

            if (command.StartsWith("post::frequencyb::"))
                return Action.setfreqb;

            if (command.StartsWith("post::band::"))
                return Action.setband;

            if (command.StartsWith("post::button::"))
                return Action.setbutn;

            if (command.StartsWith("post::dropdown::"))
                return Action.setdpdw;

            if (command.StartsWith("post::slider::"))
                return Action.setsldr;

            if (command.StartsWith("post::message::"))
                return Action.setmsg;

            if (command.StartsWith("post::request-tx"))
                return Action.requestTX;

            if (command.StartsWith("post::request-club"))
                return Action.requestCLUB;

            if (command.StartsWith("get memories"))
                return Action.memories;

            if (command.StartsWith("get logs"))
                return Action.logs;

            if (command.StartsWith("get dxspots"))
                return Action.get_dxspots;

            if (command.StartsWith("ping"))
                return Action.ping;

            // Empty input, including a command made only of trimmed characters, gets the same
            // unknown as any unmatched text.
            if (command.Length < 1)
                return Action.unknown;

            return Action.unknown;
        }
        /// <summary>
        /// Returns the payload after the matched prefix, trimmed of \r, \n and \t only. Unlike
        /// GetAction, the command is not trimmed before matching. Unmatched commands, and ones with
        /// no branch here such as "post::band::", give an empty string.
        /// </summary>
        public static string GetData(string command)
        {
            string data = "";
            char[] trimcharacters = { '\r', '\n', '\t' };

            if (command.StartsWith("post::chat::/savemem "))
            {
                // Replace removes every occurrence of the prefix in the string, not only the
                // leading one; the same holds for each branch below.
                data = command.Replace("post::chat::/savemem ", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/clearmem"))
            {
                data = command.Replace("post::chat::/clearmem", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/clear"))
            {
                data = command.Replace("post::chat::/clear", "");
                return data.Trim(trimcharacters);
            }

            // The spaced form is tested first, so "post::chat::/disable 30" yields "30", while a
            // bare "/disable" gets the fixed value "60".
            if (command.StartsWith("post::chat::/disable "))
            {
                data = command.Replace("post::chat::/disable ", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/disable"))
            {
                data = "60";
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/enable"))
            {
                data = command.Replace("post::chat::/enable", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/tune"))
            {
                // The prefix has no trailing space, so the space before the argument stays:
                // "post::chat::/tune 14074" gives " 14074".
                data = command.Replace("post::chat::/tune", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::chat::/free"))
            {
                data = command.Replace("post::chat::/free", "");
                return data.Trim(trimcharacters);
            }

            // Unlike GetAction, these need a space after /a and /m. A line such as
            // "post::chat::/about" skips both and reaches the plain chat branch, which returns
            // "/about".
            if (command.StartsWith("post::chat::/a "))
            {
                data = command.Replace("post::chat::/a ", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("post::chat::/m "))
            {
                data = command.Replace("post::chat::/m ", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("post::chat::/pm:"))
            {
                data = command.Replace("post::chat::/pm:", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("post::chat::"))
            {
                data = command.Replace("post::chat::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("set protocol "))
            {
                data = command.Replace("set protocol ", "");
                return data.Trim(trimcharacters);
            }

            // For example, "post::frequency::14074000\r\n" gives "14074000".
            if (command.StartsWith("post::frequency::"))
            {
                data = command.Replace("post::frequency::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::frequencyb::"))
            {
                data = command.Replace("post::frequencyb::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::button::"))
            {
                data = command.Replace("post::button::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::dropdown::"))
            {
                data = command.Replace("post::dropdown::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::slider::"))
            {
                data = command.Replace("post::slider::", "");
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("post::message::"))
            {
                data = command.Replace("post::message::", "");
                return data.Trim(trimcharacters);
            }
            //without any data
            if (command.StartsWith("get dxspots "))
            {
                // The spaced form must come before the bare one. A bare "get dxspots" gets the
                // fixed "1 20", and bare "get memories" and "get logs" get "0 20".
                data = command.Replace("get dxspots ", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("get dxspots"))
            {
                data = "1 20";
                return data.Trim(trimcharacters);
            }
            //without any data
            if (command.StartsWith("get memories "))
            {
                data = command.Replace("get memories ", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("get memories"))
            {
                data = "0 20";
                return data.Trim(trimcharacters);
            }
            //without any data
            if (command.StartsWith("get logs "))
            {
                data = command.Replace("get logs ", "");
                return data.Trim(trimcharacters);
            }
            if (command.StartsWith("get logs"))
            {
                data = "0 20";
                return data.Trim(trimcharacters);
            }

            if (command.StartsWith("login "))
            {
                data = command.Replace("login ", "");
                return data.Trim(trimcharacters);
            }

            // Still the empty string it started as, since no branch matched.
            return data;
        }
        /// <summary>
        /// Returns the text before the first "::": "button::7" gives "button" and "::7" gives "".
        /// Input without "::" comes back whole.
        /// </summary>
        public static string GetDataKey(string data)
        {
            //if the data key is in the format "key::value"...
            if (data.Contains("::"))
            {
                int i = data.IndexOf("::");
                return data.Substring(0, i);
            }
            else return data;
        }
        /// <summary>
        /// Drops the key and the first "::": "slider::50" gives "50" and "a::b::c" gives "b::c".
        /// When nothing follows the separator, as in "key::", the input is returned unchanged
        /// rather than as an empty string.
        /// </summary>
        public static string GetDataValue(string data)
        {
            //if the data key is in the format "key::value"...
            if (data.Contains("::"))
            {
                int i = data.IndexOf("::");

                if (data.Length > (i + 2))
                    data = data.Remove(0, i + 2);
            }

            return data;
        }
        /// <summary>
        /// Returns the zero-based key-th element of a "::"-separated list, so "a::b::c" with key 1
        /// gives "b". For such input, a negative key or one past the last element gives "".
        /// </summary>
        public static string ElementAt(string data, int key)
        {
            int cnt = 0;
            // Before the first element, so a separator at index 0 or 1 counts as well.
            int delim = -2;
            string last = "";

            //in case the element ends with (key::)value.  Add on a :: to find the last element value...
            if (!data.EndsWith("::"))
                data += "::";

            // Tracing "a::b::c::" with key 1: the pair at index 1 ends element 0 (cnt becomes 1).
            // Index 2 adds ":" and index 3 adds "b". The pair at index 4 then matches cnt, so ":b"
            // is trimmed to "b".
            for (int i = 0; i < data.Length; i++)
            {
                if ((i + 1) < data.Length)
                {
                    // The test delim < i - 1 rejects a colon pair that overlaps the separator just
                    // found. So the second colon of each "::" goes to the else branch and is added
                    // to the start of the next element.
                    if (data[i] == ':' && data[i + 1] == ':' && delim < (i - 1))
                    {
                        if (key == cnt)
                        {
                            // That leftover colon is why every element after the first loses its
                            // first character. In "a:::b" the extra colon survives, so element 1
                            // is ":b".
                            if (key > 0 && last.Length > 0)
                                last = last.Remove(0, 1);

                            return last;
                        }

                        cnt++;
                        delim = i;
                        last = "";
                    }
                    else
                    {
                        last += data[i];
                    }
                }
                else
                {
                    // The final character can never start a pair, so it is only collected.
                    last += data[i];
                }
            }

            // Reached when key is past the last separator. For input like "a::b::c", last then
            // holds only the leftover colon of the final "::", which is stripped to give "".
            if (cnt > 0 && last.Length > 0 && last.StartsWith(":"))
                return last.Remove(0, 1);

            return last;
        }
    }
}
