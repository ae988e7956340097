/*
 * Abstract base that keeps the constructor's PnPMap and exposes it through the virtual Map
 * property.
 */
namespace Autodesk.ProcessPower.Common
{
    public abstract class PnPDataChangeManager
    {
        private PnPMap m_map = null;
        public PnPDataChangeManager(PnPMap map)
        {
            m_map = map;
        }

        public virtual PnPMap Map { get { return m_map; } }
    }
}
