namespace Tidiness.Windows.Notifications {
    // Notifikační informace
    public enum NotificationType {
        /// <summary>
        /// MainWindow raises Information for results and Error for failed update checks.
        /// </summary>
        Information,    // informace pro uživatele
        Error           // došlo k chybě, tutot stav značí závažnost této chyby
    }
}
