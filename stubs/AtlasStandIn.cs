// Stand-in for the MongoDB Atlas cluster: an in-memory MongoDB wire-protocol server on
// 127.0.0.1:27017 that answers hello, insert and find, and prints each command.
#:package MongoDB.Bson@3.14.0
using System.Net;
using System.Net.Sockets;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

var collections = new Dictionary<string, BsonArray>();
var listener = new TcpListener(IPAddress.Loopback, 27017);
listener.Start();
while (true) {
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client.GetStream()));
}

void Serve(Stream stream) {
    var reader = new BinaryReader(stream);
    var writer = new BinaryWriter(stream);
    // A closed connection ends this task with an exception.
    while (true) {
        int length = reader.ReadInt32(), requestId = reader.ReadInt32();
        var body = reader.ReadBytes(length - 8);
        BsonDocument Read(int at) => BsonSerializer.Deserialize<BsonDocument>(body[at..(at + BitConverter.ToInt32(body, at))]);
        var command = new BsonDocument();
        for (int at = 12, end; at < body.Length; at = end) {
            end = at + 1 + BitConverter.ToInt32(body, at + 1);
            if (body[at] == 0) {
                command.AddRange(Read(at + 1));
                continue;
            }
            int name = Array.IndexOf(body, (byte)0, at + 5);
            var documents = new BsonArray();
            for (int doc = name + 1; doc < end; doc += BitConverter.ToInt32(body, doc)) documents.Add(Read(doc));
            command[Encoding.UTF8.GetString(body[(at + 5)..name])] = documents;
        }
        var reply = Answer(command).ToBson();
        foreach (int value in new[] { 21 + reply.Length, 0, requestId, 2013, 0 }) writer.Write(value);
        writer.Write((byte)0);
        writer.Write(reply);
    }
}

BsonDocument Answer(BsonDocument command) {
    Console.WriteLine(command);
    string name = command.GetElement(0).Name, key = $"{command["$db"]}.{command[0]}";
    lock (collections) {
        var documents = collections.GetValueOrDefault(key, new BsonArray());
        switch (name) {
            case "hello":
                return new BsonDocument { { "isWritablePrimary", true }, { "maxWireVersion", 21 }, { "ok", 1 } };
            case "insert":
                collections[key] = documents.AddRange(command["documents"].AsBsonArray);
                return new BsonDocument { { "n", command["documents"].AsBsonArray.Count }, { "ok", 1 } };
            case "find":
                var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                // A filter matches only when each of its elements equals a top-level element of
                // the document, so operators such as $gt and dotted paths are compared as literal
                // values, unlike MongoDB, which evaluates them; sort and projection are ignored.
                var found = documents.Where(d => filter.All(d.AsBsonDocument.Elements.Contains)).Take(command.GetValue("limit", int.MaxValue).ToInt32());
                // Every match goes back in the first batch with cursor id 0, whereas MongoDB can
                // split a large result into batches fetched with getMore.
                return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", new BsonArray(found) }, { "id", 0L }, { "ns", key } } }, { "ok", 1 } };
        }
    }
    return new BsonDocument { { "ok", 0 }, { "errmsg", $"no such command: '{name}'" } };
}
