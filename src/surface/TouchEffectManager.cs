/*
 * Keeps one shared list of active touch effects: callers create them through AddEffect, and the
 * loop calls Frame to advance and expire them and Draw to render them. Effect objects are also
 * kept in a pool and reused once they leave the active list, so removal never discards them. The
 * Remove methods prune effects by surface, effect id or component.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;
using System;
using java.lang;


namespace surface
{

    public class TouchEffectManager
    {

        internal static TouchEffectManager instance_ = null;

        public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();

        /// <summary>
        /// Holds every effect ever created; an entry can be reused whenever it is not in effects.
        /// </summary>
        private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>();

        private TouchEffectManager()
            : base()
        {
        }

        /// <summary>
        /// Creates the instance on the first call; every later caller shares the same instance and
        /// lists.
        /// </summary>
        public static TouchEffectManager GetInstance()
        {
            if (instance_ != null)
            {
                return instance_;
            }
            instance_ = new TouchEffectManager();

            return instance_;
        }

        public void Add(TouchEffect effect)
        {
            this.effects.Add(effect);
        }

        public void Frame()
        {
            // Walks backwards so that removing index i does not shift elements still to be
            // visited; the Remove loops below rely on the same order.
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                bool remove = ((TouchEffect)effects.ElementAt(i)).Frame();

                if (remove)
                {
                    this.effects.RemoveElementAt(i);
                }
            }
        }

        public void Draw(Graphics g)
        {
            for (int i = 0; i < effects.Size(); i++)
            {
                // Each draw is guarded so that one effect with a malformed arg_ does not stop the
                // rest; the error is logged only when Config.PRINT is set.
                try
                {
                    ((TouchEffect)effects.ElementAt(i)).Draw(g);
                }
                catch (Exception e)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(e);
                    }
                }
            }
        }

        public void Clear()
        {
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                RemoveEffect(i);
            }

            effects.RemoveAllElementsKeep();
        }

        public void RemoveEffect(TouchEffect effect)
        {
            this.effects.RemoveElement(effect);
        }

        public void RemoveEffect(int index)
        {
            this.effects.RemoveElementAt(index);
        }

        public void RemoveSurface(SurfaceBase surface)
        {
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                if (((TouchEffect)effects.ElementAt(i)).surface_ == surface)
                {
                    RemoveEffect(i);
                }
            }
        }

        public void RemoveId(int id)
        {
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                if (((TouchEffect)effects.ElementAt(i)).id_ == id)
                {
                    RemoveEffect(i);
                }
            }
        }

        public void RemoveComponentId(SurfaceBase surface, int componentId)
        {
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                TouchEffect e = (TouchEffect)effects.ElementAt(i);

                // Compares only the id that TouchComponent.GetId extracts from the stored key,
                // whereas RemoveComponentKey requires the whole key to match.
                if ((e.surface_ == surface) && (TouchComponent.GetId(e.key_) == componentId))
                {
                    RemoveEffect(i);
                }
            }
        }

        public void RemoveComponentKey(SurfaceBase surface, long componentKey)
        {
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                TouchEffect e = (TouchEffect)effects.ElementAt(i);

                if ((e.surface_ == surface) && (e.key_ == componentKey))
                {
                    RemoveEffect(i);
                }
            }
        }

        public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
        {
            return AddEffect(surface, id, x, y, component, null);
        }

        public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
        {
            TouchEffect effect = null;

            // Takes the first pooled effect that is not active, checking each entry with Contains.
            // A new effect is made only when all are in use, so the pool grows to the largest
            // number of effects active at once.
            for (int i = 0; i < effectsBuffer_.Size(); i++)
            {
                TouchEffect candidate = (TouchEffect)effectsBuffer_.ElementAt(i);
                if (effects.Contains(candidate))
                {
                    continue;
                }
                effect = candidate;
                break;
            }

            if (effect == null)
            {
                effectsBuffer_.Add(effect = new TouchEffect());
            }

            // Init resets all state, so a reused effect keeps nothing from its last use.
            effect.Init(surface, id, x, y, component, arg);
            Add(effect);

            return effect;
        }
    }

}
