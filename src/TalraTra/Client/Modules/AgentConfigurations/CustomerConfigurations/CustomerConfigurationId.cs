namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public record CustomerConfigurationId(int Value);
