using System.Windows.Forms;
using Xunit;

namespace Dalvelia.Monitor.AppScheme.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitializeLoadsStoredSchemesTriggersAndActions()
        {
            using (AppFixture f = new AppFixture(AppFixture.cFireScheme))
            {
                Scheme scheme = f.mgr.GetScheme(1);
                Assert.Equal("火警联动", scheme.Name);
                Assert.Equal(SchemeStat.SS_START, scheme.Status);
                Assert.Equal(1, scheme.Relation);
                Assert.Equal("一楼烟感报警", ((TriggerInfo)scheme.triggerTab[1]).desc);
                ActionInfo act = (ActionInfo)scheme.actionTab[4];
                Assert.Equal(2, act.execType);
                Assert.Equal("开喷淋", act.desc);
                Assert.Equal(2, scheme.actionTab.Count);
            }
        }
    }
}
