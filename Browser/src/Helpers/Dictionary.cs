namespace Browser.Helpers
{
    /// <summary>
    /// Пара перевода строки метода (ресурс Dictionary, строки "русский;английский").
    /// </summary>
    public class Dictionary
    {
        public string Rus { get; set; }
        public string Eng { get; set; }
    }
}
