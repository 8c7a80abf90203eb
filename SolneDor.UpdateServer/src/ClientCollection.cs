/*
 * Stores client records in an untyped list, with bounds-checked lookup by index and a substring
 * search over each ClientInfo's shared file name.
 */
using System.Collections;

namespace SolneDor.UpdateServer
{
    public class ClientCollection : CollectionBase
    {
        public ClientCollection()
        {
        }

        public void AddClient(object client)
        {
            List.Add(client);
        }

        public int GetCount()
        {
            return List.Count;
        }

        public object GetAt(int npos)
        {
            // Out-of-range indexes, including any index on an empty collection, yield null instead
            // of throwing.
            if(npos < 0 || npos >= GetCount())
            {
                return null;
            }

            return List[npos];
        }

        public ArrayList SearchFiles(string pat)
        {
            ArrayList result = new ArrayList();
            for (int i = 0; i < List.Count; i++)
            {
                // Every stored entry must be a ClientInfo, since AddClient accepts any object and
                // this cast throws otherwise.
                ClientInfo clientInfo = (ClientInfo)List[i];
                if (clientInfo.SharedfileName.Contains(pat))
                {
                    result.Add(clientInfo);
                    // Stopping at the first match means the returned list holds zero or one
                    // client.
                    break;
                }
            }
            return (result);
        }
    }

    public class ClientInfo
    {
        public string Username;
        public string Password;
        public string Ipaddress;
        public string SharedfileName;
        public string SharedfilesSize;
        public string SharedfilesPath;

        public ClientInfo() { }
    }
}
