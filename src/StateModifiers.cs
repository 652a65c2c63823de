/*
 * Runtime form of a StateModifiersDef: it keeps the state name and the Effect list that
 * Effect.GetInstance builds from the definition's effect defs. GetInstance turns a list of
 * definitions into one StateModifiers each, in the same order.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateModifiers
{
    private string state;
    private List<Effect> modEffects;

    public StateModifiers(StateModifiersDef inStateModDef)
    {
        state = inStateModDef.State;
        modEffects = Effect.GetInstance(inStateModDef.ModEffects);
    }

    public List<Effect> ModEffects
    {
        get { return modEffects; }
    }

    public string State
    {
        get { return state; }
    }

    public static List<StateModifiers> GetInstance(List<StateModifiersDef> inDefs)
    {
        List<StateModifiers> modifiers = new List<StateModifiers>();
        for (int i = 0; i < inDefs.Count; i++)
        {
            modifiers.Add(new StateModifiers(inDefs[i]));
        }
        return modifiers;
    }
}
