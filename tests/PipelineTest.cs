using Xunit;
namespace MicroPhocus.Tests { public class PipelineTest { [Fact] public void Runs() { Assert.True(true); } } }
