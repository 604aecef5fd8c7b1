/*
 * Checks that createTXNetworkProxy returns one shared wrapper, that destroyTXNetworkProxy ignores
 * null and stale wrappers, and that destroying the current wrapper clears its native pointer so
 * the next create builds a new one.
 */
using System.Reflection;
using ManageLiteAV;
using Xunit;

namespace ManageLiteAV.Tests
{
    public unsafe class NetworkProxyTests
    {
        private static void* NativeProxy(ITXNetworkProxy proxy)
        {
            // Reads the private native pointer by reflection because the wrapper has no public way
            // to show whether its native object still exists.
            FieldInfo field = typeof(ITXNetworkProxy).GetField("m_network_proxy", BindingFlags.NonPublic | BindingFlags.Instance);
            return Pointer.Unbox(field.GetValue(proxy));
        }

        [Fact]
        public void OnlyTheCurrentProxyIsDestroyedAndTheNextCreateBuildsANewOne()
        {
            ITXNetworkProxy proxy = ITXNetworkProxy.createTXNetworkProxy();
            Assert.Same(proxy, ITXNetworkProxy.createTXNetworkProxy());
            Assert.True(NativeProxy(proxy) != null);

            ITXNetworkProxy.destroyTXNetworkProxy(null);
            Assert.Same(proxy, ITXNetworkProxy.createTXNetworkProxy());

            ITXNetworkProxy.destroyTXNetworkProxy(proxy);
            Assert.True(NativeProxy(proxy) == null);
            ITXNetworkProxy fresh = ITXNetworkProxy.createTXNetworkProxy();
            Assert.NotSame(proxy, fresh);
            Assert.True(NativeProxy(fresh) != null);

            // proxy is stale by now, so destroying it again must leave fresh in place.
            ITXNetworkProxy.destroyTXNetworkProxy(proxy);
            Assert.Same(fresh, ITXNetworkProxy.createTXNetworkProxy());
            ITXNetworkProxy.destroyTXNetworkProxy(fresh);
        }
    }
}
