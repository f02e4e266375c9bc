namespace TrackDownloaderLib
{
    public class State
    {
        /// <summary>
        /// Result codes shared by the parser and the downloader. ALL_RIGTH, spelled as it is, means
        /// success, and callers compare against it.
        /// </summary>
        public enum ErrorCode{
					ALL_RIGTH,  //всё прошло успешно
					VAL_NOT_DEF, //значение не определено
					CAN_NOT_GET_BYTES_FROM_SERVER, //невозможно получить байты с сервера (то есть нет соединения, IP-адрес неверен и т.п.) 
					CAN_NOT_GET_BYTES_FROM_DISK, //невозможно получить байты с локального диска (то есть неверный URI, проблемы с диском и т.п.)
					CAN_NOT_GET_FILE_LENGTH_FROM_SERVER, //невозможно получить длину файла с сервера (то есть нет соединения или IP-адрес неверен и т.п.) 
					CAN_NOT_GET_FILE_LENGTH_FROM_DISK, //невозможно получить длину файла с локального диска (то есть неверный URI, проблемы с диском и т.п.)
					LENGTH_FINDING_FATAL_ERROR, //критическая ошибка при работе функции нахождения длины файла
					/// <summary>
					/// The threshold matches AudioTableParser.META_BUFFER_LENGTH.
					/// </summary>
					SMALL_FILE_LENGTH_ERROR, //слишком маленькие размеры файла - меньше 0.5 Мбайт, которые мы парсим
					CAN_NOT_PARSE_META_DATA, //невозможно спарсить данные
                    PARSING_META_DATA_FATAL_ERROR, //критическая ошибка при попытке парсить данные
					CAN_NOT_CONFIG_THREADS,  //ошибка при конфигурированнии потоков
                    CAN_NOT_CALC_NEW_POSITIONS, // ошибка во время вычисления новых позиций
    };          
    }
}
