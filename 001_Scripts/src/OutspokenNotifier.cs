using DG.Outspoken.Core;
using UnityEngine;

namespace DG.Outspoken
{
    /// <summary>
    /// Gives access to all possible Outspoken events that can be listened to
    /// </summary>
    public static class OutspokenNotifier
    {
        #region Events

        /// <summary>
        /// Dispatched when calling <see cref="OutspokenManager.LoadProject"/> after after all references are loaded
        /// (if using <see cref="LoadDialogueOptions.None"/> or similar) or after all dialogues are
        /// loaded (if using <see cref="LoadDialogueOptions.LoadReferences"/> or similar)<para/>
        /// Useful, for example, when using the traditional dialogue initialization method (instead of using an
        /// Outspoken-initialized project):<para/><para/>
        /// --if using the traditional dialogue initialization method and only loading one dialogue, just USE that instead:<para/>
        /// <see cref="OutspokenNotifier.OnDialogueLoad"/><para/><para/>
        /// --if using the traditional dialogue initialization method and dynamically loading dialogues without using an Outspoken project,
        /// do this instead:<para/>
        /// <see cref="OutspokenNotifier.OnDialogueLoad"/>
        /// </summary>
        public static event System.Action<ProjectIndex, string> OnProjectLoad;
        /// <summary>
        /// Dispatched each time a dialogue is loaded
        /// (either a project dialogue or one loaded through code, excluding method calls that load dialogue references).<para/>
        /// <para/>You <b>cannot</b> use this event when using the pre-1.2.0 dialogue initialization method:
        /// use <see cref="OnProjectLoad"/> instead (or do dialogue stuff after placing Dialogue components by script).<para/>
        /// In that case, using this event will cause an error.
        /// </summary>
        public static event System.Action<Dialogue> OnDialogueLoad;
        /// <summary>Dispatched each time a Node is stepped-in, passing through the DialogueNode.<para/>
        /// Note that this will happen while going to the next dialogue step,
        /// but before showing dialogue text and options: this means that if you want to use data from the fired DialogueNode, you must follow THIS ORDER<para/>
        /// <b>1)</b> <see cref="OutspokenManager.SetPooling"/> (optional and rare, but set it before doing anything else)<para/>
        /// <b>2)</b> <see cref="OutspokenManager.LoadProject"/><para/>
        /// <b>3)</b> <see cref="OutspokenManager.LoadDialogue"/><para/>
        /// <b>4)</b> After that you can connect this event<para/>
        /// <b>5)</b> And finally, use <see cref="OutspokenManager.ResetFlow"/>, <see cref="Dialogue.Step"/>, and optionally <see cref="Dialogue.Step"/> again.<para/>
        /// Hence, the first time you will receive this event is the second <see cref="Dialogue.Step"/> call<para/>
        /// <para/>Not dispatched when flow is resetted.<para/>
        /// You cannot use this event when using the pre-1.2.0 dialogue initialization method: use <see cref="OnDialogueLoad"/> instead (or do dialogue stuff after placing Dialogue components by script).<para/>
        /// In that case, using this event will cause an error.
        /// </summary>
        public static event System.Action<DialogueNodeStepType, Dialogue, DialogueNode> OnDialogueStep;
        /// <summary>Dispatched each time some vars have been modified (but after the dialogue step has been re-evaluated, so will run after <see cref="OnDialogueStep"/>)</summary>
        public static event System.Action<ChangedVarsSummary> OnVarsChanged;
        /// <summary>Dispatched each time a node of type <see cref="DialogueNodeType.Trigger"/> (meaning it has some trigger data) is found</summary>
        public static event System.Action<TriggerType, string> OnTrigger;
        /// <summary>Dispatched each time <see cref="OutspokenManager.SwitchLanguage"/> is called and the language is available</summary>
        public static event System.Action<string> OnLanguageChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Only code inside this assembly can raise these events. Handlers run synchronously on the
        /// calling thread, in the order they subscribed. If one handler throws, the remaining
        /// handlers are skipped and the exception propagates back to whatever triggered the
        /// dispatch.
        /// </summary>
        internal static void DispatchOnProjectLoad(ProjectIndex projectIndex, string adbProjectDir)
        {
            // Raising an event with no subscribers would throw a NullReferenceException, so every
            // dispatcher checks for null first. With no listeners the call simply does nothing.
            if (OnProjectLoad != null) OnProjectLoad(projectIndex, adbProjectDir);
        }

        internal static void DispatchOnDialogueLoad(Dialogue dialogue)
        {
            if (OnDialogueLoad != null) OnDialogueLoad(dialogue);
        }

        /// <summary>
        /// Listeners receive the arguments unchanged and in signature order: step type, dialogue,
        /// node.
        /// </summary>
        internal static void DispatchOnDialogueStep(DialogueNodeStepType stepType, Dialogue dialogue, DialogueNode node)
        {
            if (OnDialogueStep != null) OnDialogueStep(stepType, dialogue, node);
        }

        internal static void DispatchOnVarsChanged(ChangedVarsSummary result)
        {
            if (OnVarsChanged != null) OnVarsChanged(result);
        }

        /// <summary>
        /// The action string is forwarded as is next to the trigger type, and any parsing of it is
        /// left to the listeners.
        /// </summary>
        internal static void DispatchOnTrigger(TriggerType triggerType, string actionString)
        {
            if (OnTrigger != null) OnTrigger(triggerType, actionString);
        }

        /// <summary>
        /// The language string goes to listeners exactly as passed in, and nothing in this method
        /// checks it.
        /// </summary>
        internal static void DispatchOnLanguageChanged(string newLanguage)
        {
            if (OnLanguageChanged != null) OnLanguageChanged(newLanguage);
        }

        #endregion
    }
}
