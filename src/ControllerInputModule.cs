/*
 * An input module that adds nothing to StandaloneInputModule.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ControllerInputModule : StandaloneInputModule {

}
