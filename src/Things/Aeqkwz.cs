using PririTia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace PririTia
{
    public partial class Aeqkwz
    {
        public enum Ae1qJ6wZ
        {
            AeqG5ky, Ae0j7zW0v, Ae5qG7vj, AeQ7v9jz, AeQwzY, Ae1q7v0jW, AeQGvx,
        }

        public enum Aej2k7b
        {
            AeqG5ky, AeqV6jV, AeQwZB, AeQgKQ, Ae2qWQ4j, Ae5qXYX, Aeqby1k, Aeq0xWZ, Ae6qwQy,
            AeQwGB = AeqG5ky,
        }

        public enum AebQV
        {
            AeqG5ky, Aeqw3qq, AeqjVZ, Aeqx7wx, AeQzJK, AeqJkJ, AeqZJ2v, Ae2qxWk, AeqxY2k, AeQ6zQy, Ae3q9jxy, Ae3qz4qG, AeqXyV,
        }

        public enum Ae7qVVv
        {
            AeqG5ky, Ae1jZwX, AeQxwj, Aeqz3jJ, AeqX3yb, AeQ1bB7g, AeQJX4k, Ae3qBYQ, AeQ0j0xB, Aeq0v3q8g, Ae2q1w9z4x, AeqVJK, Ae3qv0j0x, Ae9jzg2q, AeQ0xBg,
        }

        public enum AeyJ5z
        {
            AeqG5ky, Ae0qbyZ, AeQZq5x, Ae3qjxv, AeqxYz, AeQxyJ, AeQz7qb, Ae6bKv, Ae2ywY, Ae7w0yz, Aewy9x, AeYwW, Ae1k8bg, AeQQ7jW, AeYQ9v, Aewy5v, AeGkb, AeGKY, Aey2qB, AeKq0k, AeV6qK, Ae8vwb, AeVW7y, Ae4wyk, Ae2vWW, Ae6vQx, Ae3xQ3g, Aevqv, AeJ3yV,
        }

        public enum AewYy
        {
            AeqG5ky, Ae0qbyZ, AeQQ7jW, Aeq1bbW, AeqWzj, Aebkk, AeY5qk, Ae3yW8g, Ae0q7vJ0q,
        }

        public enum AeY0yw
        {
            AeqG5ky, AejzwK, AeQwzV, Aew2yj, Ae0gk2j, Aeq8g2k5j, AegkK, AeQzqW, AeqVjj, Ae5qxWq, Ae9jzg2q, Aeq0v3q8g, Ae2q1w9z4x, Aew5yq, Aeq9zQK, Aeq8b0y4x, AeJzwW, AeJzWg, AeqVJK, Ae3qv0j0x, Ae5qX8y2q, Aeq8bYj,
        }

        public enum AeyQQ
        {
            AeqG5ky, AeqjKQ, AeQ2z8jX, Aeqj0kZ, AeQZJq, Aew0yB, AeQZJ4z, AeQ9j1xx, AeQ6zqV, AeQJXj,
        }

        public enum AeyQ1g
        {
            AeqG5ky, Ae0qbyZ, AeQQ7jW, Ae1g1k9x, Aexq5w, Ae6qJXw, AeKYz,
        }

        public Task<List<string>> Ae8y7j(string query, List<string> results, CancellationTokenSource cts) => RunConnectorCommandAsync(query, results, cts);
        public async Task<List<string>> RunConnectorCommandAsync(string query, List<string> results, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                return results;

            if (results == null)
                results = new List<string>();

            List<string> messages = new List<string>();
            try
            {
                string[] parts = query.Split('.', StringSplitOptions.None);
                string connector = parts[0];
                string connectorName = "aeConnector" + connector;

                if (!Ae5q1bQ1g.AeWW4k(connectorName))
                {
                    AeQ4xxG connectorInfo = Ae5q1bQ1g.AejY5k(connectorName);
                    if (connectorInfo != null && !string.IsNullOrEmpty(connectorInfo.License))
                    {
                        messages.Add(aeCore.g[90] + connector);
                        return messages;
                    }
                }

                if (!aeCore.AeExtensionList.Contains(connectorName))
                {
                    messages.Add(aeCore.AeStrings[91] + connector);
                    return messages;
                }

                string command = parts[1];
                if (command.StartsWith("ᴁ"))
                    command = command.Substring(1);
                string request = aeCore.AeStrings[92] + command;

                object result = null;
                if (aeCore.AeExtensionList.Contains(connectorName))
                {
                    Type connectorType = Type.GetType(aeCore.AeStrings[35] + connectorName + aeCore.AeStrings[36]);
                    if (connectorType != null)
                    {
                        dynamic connectorInstance = Activator.CreateInstance(connectorType, new object[] { this });
                        result = await connectorInstance.Ae6xx6g(request, results, cts);
                        if (result is List<string>)
                            return (List<string>)result;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                aeCore.AeToast(aeCore.AeStrings[93], ex);
                string message = "!Exception " + ex.Message;
                messages = new List<string>();
                messages.Add(message);
                return messages;
            }
        }
    }
}
