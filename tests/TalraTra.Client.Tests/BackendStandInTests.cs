using System.Text.Json;
using Grpc.Core;
using Grpc.Net.Client;
using TalraTra.Server.DTO.Protos;

namespace TalraTra.Client.Tests;

public class BackendStandInTests
{
    [Fact]
    public async Task Stand_in_registers_serves_configurations_hands_out_queued_commands_and_logs_posts()
    {
        using var backend = await BackendStandIn.Start();
        using var channel = GrpcChannel.ForAddress(backend.Url);
        var client = new Dca.DcaClient(channel);
        var headers = new Metadata { { "customercode", "ACME" }, { "identifier", Guid.NewGuid().ToString() } };

        var registration = await client.PostRegistrationAsync(new RegistrationRequest { CustomerCode = "ACME" }, headers);
        Assert.Equal(RegistrationStatus.Registered, registration.Status);
        Assert.NotEqual(0, registration.CustomerId);

        var configuration = Assert.Single((await client.GetCustomerConfigurationsAsync(new VoidRequest(), headers)).CustomerConfigurations);
        Assert.Equal(1, configuration.Id);
        Assert.Equal(["127.0.0.1-127.0.0.3"], configuration.IpRange);
        Assert.Equal(1161, configuration.SnmpAlternativePort);

        const string command = """{"Command":"SetLogLevel","Args":{"CommandId":"c-1","Otp":"","LogLevel":"Debug"}}""";
        await File.WriteAllTextAsync(Path.Combine(backend.QueueFolder, "c-1.json"), command);
        Assert.Equal([command], (await client.GetPingAsync(new PingRequest(), headers)).Messages);
        Assert.Empty((await client.GetPingAsync(new PingRequest(), headers)).Messages);

        await client.PostPrinterDataAsync(new PrinterDataRequest { DeviceId = "42", Category = ScanFunction.Meters }, headers);
        var posted = JsonDocument.Parse(File.ReadAllLines(backend.PostLog).Last()).RootElement;
        Assert.Equal("PostPrinterData", posted.GetProperty("rpc").GetString());
        Assert.Equal("ACME", posted.GetProperty("customerCode").GetString());
        Assert.Equal("42", posted.GetProperty("request").GetProperty("deviceId").GetString());
    }
}
