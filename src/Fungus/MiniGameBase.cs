using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Инструмент для сбора данных минииигры.
    /// Данный класс будет отсылать сообщения о состоянии минииигры, которые можно перехватить через такие блоки, как:
    /// MiniGameComplete
    /// </summary>
    public abstract class MiniGameBase : MonoBehaviour
    {
        /// <summary>
        /// Set only by Activate and Deactivate; the report methods below do not check it.
        /// </summary>
        public bool Active { get; private set; }

        /// <summary>
        /// Вызывать при завершении миниигры
        /// </summary>
        public virtual void OnComplete()
        {
            // Every MiniGameComplete handler in the scene gets the call and decides for itself
            // whether this minigame is the one it watches.
            foreach (var handler in FindObjectsOfType<MiniGameComplete>())
            {
                handler.OnMinigamePlayed(this);
            }
        }

        /// <summary>
        /// Вызывать при допущении пользователем ошибки в миниигре
        /// </summary>
        public virtual void OnMistake()
        {
            // Same broadcast as OnComplete, sent to the mistake handlers.
            foreach (var handler in FindObjectsOfType<MiniGameMistake>())
            {
                handler.OnMinigamePlayed(this);
            }
        }
        /// <summary>
        /// Вызывать при провале миниигры
        /// </summary>
        public virtual void OnFailed()
        {
            // Same broadcast, sent to the failure handlers.
            foreach (var handler in FindObjectsOfType<MiniGameFail>())
            {
                handler.OnMinigamePlayed(this);
            }
        }

        /// <summary>
        /// Рассылает сообщение Fungus всем блок-схемам
        /// </summary>
        public virtual void SendFungusMessage(string message)
        {
            Flowchart.BroadcastFungusMessage(message);
        }

        /// <summary>
        /// Деактивация миниигры
        /// </summary>
        public virtual void Deactivate()
        {
            Active = false;
        }
        /// <summary>
        /// Активация минииигры
        /// </summary>
        public virtual void Activate()
        {
            Active = true;
        }
    }
}
