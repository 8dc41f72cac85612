/*
 * Concrete serializable subclasses of UnityEvent, one for each argument type raised here, so
 * fields of these types can be serialized and have listeners bound in the Unity Inspector.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityEventFloat : UnityEvent<float>
{

}

[Serializable]
public class UnityEventInt : UnityEvent<int>
{

}

[Serializable]
public class UnityEventBool : UnityEvent<bool>
{

}

[Serializable]
public class UnityEventGameObject : UnityEvent<GameObject>
{

}

[Serializable]
public class UnityEventVector2 : UnityEvent<Vector2>
{

}

[Serializable]
public class UnityEventVector3 : UnityEvent<Vector3>
{

}

[Serializable]
public class UnityEventReadOnlyResults : UnityEvent<ReadOnlyCollection<LOS.Result>>
{

}

[Serializable]
public class UnityEventPatientCapability : UnityEvent<Dictionary<int, float>>
{

}
