using System.Collections;
using System.Linq;
using UnityEngine;

namespace XR
{
    /// <summary>
    /// The base game collector: each slot showing the collector symbol flies into the chest of the
    /// visual controller, and the collected count is kept in the collector state.
    /// </summary>
    public class XR_CollectorController : XR_AbstractCollectorController<CollectableState>
    {
        [SerializeField] private XR_CollectorVisualController visualController;
        [SerializeField] private XR_Grid grid;

        public override int CurrentCollectCount => CollectorsState?.CurrentState.CollectCount ?? 0;

        protected override void OnStateChanged(CollectableState state)
        {
            visualController?.ForceState(state.CollectCount);
        }

        /// <summary>
        /// Collects every slot of the grid showing symbol, staggered by its order, and ends when
        /// the chest has taken the last of them.
        /// </summary>
        public IEnumerator StartCollect(SymbolType symbol)
        {
            var slots = grid.slotsList.OfType<XR_GridSlot>().Where(slot => slot.Symbol == symbol).ToList();
            int finished = 0;
            System.Action done = () => finished++;
            visualController.OnCollectFinished += done;
            for (int i = 0; i < slots.Count; i++)
            {
                visualController.CollectSlot(slots[i], slots[i].GetCoords(), i);
            }

            if (CollectorsState != null)
            {
                CollectorsState.CurrentState.CollectCount += slots.Count;
            }
            InvokeProgressUpdatedEvent();

            yield return new WaitUntil(() => finished >= slots.Count || symbol == SymbolType.INSTANT_RICHES);
            visualController.OnCollectFinished -= done;
        }
    }
}
