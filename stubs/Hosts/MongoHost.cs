// Stand-in for the MongoDB server that holds the WorkflowEngine and GlobalForms databases. It
// listens on 127.0.0.1:27017 and answers the driver's handshake (OP_QUERY) and the OP_MSG
// commands that S9Logic's calls send, over collections loaded at start from
// DATA/mongo/DB/COLLECTION.json (a JSON array in MongoDB extended JSON). No authentication.
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Hosts
{
    public class MongoHost : TcpHost
    {
        private readonly Dictionary<string, Dictionary<string, List<BsonDocument>>> databases = new Dictionary<string, Dictionary<string, List<BsonDocument>>>();
        private int requestID;

        public MongoHost(string dataFolder, int port = 27017) : base(port)
        {
            foreach (string folder in Directory.GetDirectories(Path.Combine(dataFolder, "mongo")))
                databases[Path.GetFileName(folder)] = Directory.GetFiles(folder, "*.json").ToDictionary(Path.GetFileNameWithoutExtension,
                    file => BsonSerializer.Deserialize<BsonArray>(File.ReadAllText(file)).Select(value => value.AsBsonDocument).ToList());
        }

        protected override void serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    BinaryReader reader = new BinaryReader(stream);
                    while (true)
                    {
                        int length = reader.ReadInt32(), request = reader.ReadInt32();
                        reader.ReadInt32();
                        int opCode = reader.ReadInt32();
                        BinaryReader body = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 16)));
                        body.ReadInt32();
                        if (opCode == 2004)
                        {
                            string database = readCString(body).Split('.')[0];
                            body.ReadInt64();
                            BsonDocument query = BsonSerializer.Deserialize<BsonDocument>(body.BaseStream);
                            byte[] reply = command(query, database).ToBson();
                            writeMessage(stream, request, 1, writer => { writer.Write(0); writer.Write(0L); writer.Write(0); writer.Write(1); writer.Write(reply); });
                        }
                        else if (opCode == 2013)
                        {
                            BsonDocument query = null;
                            while (body.BaseStream.Position < body.BaseStream.Length)
                            {
                                if (body.ReadByte() == 0)
                                    query = BsonSerializer.Deserialize<BsonDocument>(readDocument(body));
                                else
                                {
                                    long end = body.BaseStream.Position + body.ReadInt32();
                                    string identifier = readCString(body);
                                    BsonArray documents = new BsonArray();
                                    while (body.BaseStream.Position < end)
                                        documents.Add(BsonSerializer.Deserialize<BsonDocument>(readDocument(body)));
                                    query[identifier] = documents;
                                }
                            }
                            byte[] reply = command(query, query.GetValue("$db", "admin").AsString).ToBson();
                            writeMessage(stream, request, 2013, writer => { writer.Write(0); writer.Write((byte)0); writer.Write(reply); });
                        }
                        else
                            return;
                    }
                }
            }
            catch (IOException) { }
        }

        private static byte[] readDocument(BinaryReader reader)
        {
            int size = reader.ReadInt32();
            reader.BaseStream.Position -= 4;
            return reader.ReadBytes(size);
        }

        private static string readCString(BinaryReader reader)
        {
            List<byte> text = new List<byte>();
            for (byte next; (next = reader.ReadByte()) != 0;)
                text.Add(next);
            return Encoding.UTF8.GetString(text.ToArray());
        }

        private void writeMessage(NetworkStream stream, int responseTo, int opCode, Action<BinaryWriter> writeBody)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write(0);
            writer.Write(Interlocked.Increment(ref requestID));
            writer.Write(responseTo);
            writer.Write(opCode);
            writeBody(writer);
            writer.Flush();
            byte[] bytes = message.ToArray();
            BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 0);
            stream.Write(bytes, 0, bytes.Length);
        }

        private BsonDocument command(BsonDocument query, string database)
        {
            string name = query.GetElement(0).Name;
            try
            {
                switch (name)
                {
                    case "isMaster":
                    case "ismaster":
                    case "hello":
                        return new BsonDocument { { "ismaster", true }, { "isWritablePrimary", true }, { "helloOk", true }, { "maxBsonObjectSize", 16777216 },
                            { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 }, { "localTime", DateTime.UtcNow },
                            { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", 1 }, { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "readOnly", false }, { "ok", 1.0 } };
                    case "buildInfo":
                    case "buildinfo":
                        return new BsonDocument { { "version", "6.0.0" }, { "versionArray", new BsonArray { 6, 0, 0, 0 } }, { "ok", 1.0 } };
                    case "ping":
                    case "endSessions":
                    case "killCursors":
                        return new BsonDocument("ok", 1.0);
                    case "listDatabases":
                        return new BsonDocument { { "databases", new BsonArray(databases.Keys.Select(db => new BsonDocument { { "name", db }, { "sizeOnDisk", 0L }, { "empty", false } })) },
                            { "totalSize", 0L }, { "ok", 1.0 } };
                    case "count":
                        return new BsonDocument { { "n", collection(database, query["count"].AsString).Count(document => matches(document, query.GetValue("query", new BsonDocument()).AsBsonDocument)) }, { "ok", 1.0 } };
                    case "find":
                        return cursor(database, query["find"].AsString, collection(database, query["find"].AsString)
                            .Where(document => matches(document, query.GetValue("filter", new BsonDocument()).AsBsonDocument))
                            .Select(document => project(document, query.GetValue("projection", new BsonDocument()).AsBsonDocument)));
                    case "aggregate":
                        IEnumerable<BsonDocument> documents = collection(database, query["aggregate"].AsString);
                        foreach (BsonDocument stage in query["pipeline"].AsBsonArray)
                            documents = runStage(documents, stage.GetElement(0).Name, stage[0].AsBsonDocument);
                        return cursor(database, query["aggregate"].AsString, documents);
                    default:
                        throw new NotSupportedException("no such command: '" + name + "'");
                }
            }
            catch (Exception ex)
            {
                return new BsonDocument { { "ok", 0.0 }, { "errmsg", ex.Message }, { "code", 59 }, { "codeName", "CommandNotFound" } };
            }
        }

        private List<BsonDocument> collection(string database, string name)
        {
            Dictionary<string, List<BsonDocument>> collections;
            List<BsonDocument> documents;
            return databases.TryGetValue(database, out collections) && collections.TryGetValue(name, out documents) ? documents : new List<BsonDocument>();
        }

        private static BsonDocument cursor(string database, string collection, IEnumerable<BsonDocument> documents)
        {
            return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", new BsonArray(documents.ToList()) }, { "id", 0L }, { "ns", database + "." + collection } } }, { "ok", 1.0 } };
        }

        private static bool matches(BsonDocument document, BsonDocument filter)
        {
            foreach (BsonElement condition in filter)
            {
                if (condition.Name == "$and")
                {
                    if (!condition.Value.AsBsonArray.All(part => matches(document, part.AsBsonDocument)))
                        return false;
                    continue;
                }
                BsonValue value;
                bool present = document.TryGetValue(condition.Name, out value);
                if (condition.Value.IsBsonDocument && condition.Value.AsBsonDocument.Names.Any(op => op.StartsWith("$")))
                {
                    foreach (BsonElement op in condition.Value.AsBsonDocument)
                    {
                        if (op.Name == "$ne" ? equal(present, value, op.Value) : op.Name == "$eq" ? !equal(present, value, op.Value)
                            : op.Name == "$exists" ? present != op.Value.ToBoolean() : unsupported(op.Name))
                            return false;
                    }
                }
                else if (!equal(present, value, condition.Value))
                    return false;
            }
            return true;
        }

        private static bool unsupported(string name)
        {
            throw new NotSupportedException("unknown operator: " + name);
        }

        /// <summary>
        /// Null matches a missing field; an array matches when it holds the value; numbers match by value.
        /// </summary>
        private static bool equal(bool present, BsonValue value, BsonValue wanted)
        {
            if (wanted.IsBsonNull)
                return !present || value.IsBsonNull;
            if (!present)
                return false;
            if (value.IsBsonArray && !wanted.IsBsonArray)
                return value.AsBsonArray.Any(item => same(item, wanted));
            return same(value, wanted);
        }

        private static bool same(BsonValue left, BsonValue right)
        {
            return left.IsNumeric && right.IsNumeric ? left.ToDouble() == right.ToDouble() : left.Equals(right);
        }

        private static BsonDocument project(BsonDocument document, BsonDocument projection)
        {
            if (projection.ElementCount == 0)
                return document;
            BsonDocument result = new BsonDocument();
            if (projection.GetValue("_id", true).ToBoolean() && document.Contains("_id"))
                result["_id"] = document["_id"];
            foreach (BsonElement field in projection.Where(field => field.Name != "_id"))
            {
                if (!field.Value.IsBsonDocument && !field.Value.IsString)
                {
                    if (field.Value.ToBoolean() && document.Contains(field.Name))
                        result[field.Name] = document[field.Name];
                }
                else
                    result[field.Name] = evaluate(field.Value, document);
            }
            return result;
        }

        private static IEnumerable<BsonDocument> runStage(IEnumerable<BsonDocument> documents, string stage, BsonDocument specification)
        {
            switch (stage)
            {
                case "$match":
                    return documents.Where(document => matches(document, specification)).ToList();
                case "$project":
                    return documents.Select(document => project(document, specification)).ToList();
                case "$sort":
                    IOrderedEnumerable<BsonDocument> sorted = documents.OrderBy(document => 0);
                    foreach (BsonElement key in specification)
                        sorted = key.Value.ToInt32() < 0 ? sorted.ThenByDescending(document => document.GetValue(key.Name, BsonNull.Value))
                            : sorted.ThenBy(document => document.GetValue(key.Name, BsonNull.Value));
                    return sorted.ToList();
                case "$group":
                    List<BsonDocument> groups = new List<BsonDocument>();
                    foreach (BsonDocument document in documents)
                    {
                        BsonValue id = evaluate(specification["_id"], document);
                        BsonDocument group = groups.FirstOrDefault(existing => existing["_id"].Equals(id));
                        if (group == null)
                        {
                            groups.Add(group = new BsonDocument("_id", id));
                            foreach (BsonElement field in specification.Where(field => field.Name != "_id"))
                                group[field.Name] = 0;
                        }
                        foreach (BsonElement field in specification.Where(field => field.Name != "_id"))
                        {
                            if (field.Value.AsBsonDocument.GetElement(0).Name != "$sum")
                                unsupported(field.Value.AsBsonDocument.GetElement(0).Name);
                            group[field.Name] = add(group[field.Name], evaluate(field.Value[0], document));
                        }
                    }
                    return groups;
                default:
                    throw new NotSupportedException("unknown pipeline stage: " + stage);
            }
        }

        /// <summary>
        /// $sum as MongoDB computes it: ints stay Int32 until they overflow, non-numbers are skipped.
        /// </summary>
        private static BsonValue add(BsonValue total, BsonValue value)
        {
            if (!value.IsNumeric)
                return total;
            if (total.IsDouble || value.IsDouble)
                return total.ToDouble() + value.ToDouble();
            long sum = total.ToInt64() + value.ToInt64();
            return total.IsInt32 && value.IsInt32 && sum <= int.MaxValue && sum >= int.MinValue ? (BsonValue)(int)sum : sum;
        }

        private static BsonValue evaluate(BsonValue expression, BsonDocument document)
        {
            if (expression.IsString && expression.AsString.StartsWith("$"))
            {
                BsonValue value = document;
                foreach (string part in expression.AsString.Substring(1).Split('.'))
                    value = value.IsBsonDocument && value.AsBsonDocument.Contains(part) ? value[part] : BsonNull.Value;
                return value;
            }
            if (!expression.IsBsonDocument)
                return expression;
            BsonDocument specification = expression.AsBsonDocument;
            if (specification.ElementCount == 1 && specification.GetElement(0).Name.StartsWith("$"))
            {
                BsonValue argument = evaluate(specification[0], document);
                switch (specification.GetElement(0).Name)
                {
                    case "$year":
                        return argument.ToUniversalTime().Year;
                    case "$month":
                        return argument.ToUniversalTime().Month;
                    default:
                        unsupported(specification.GetElement(0).Name);
                        break;
                }
            }
            return new BsonDocument(specification.Select(field => new BsonElement(field.Name, evaluate(field.Value, document))));
        }
    }
}
