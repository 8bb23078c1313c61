/*
 * Hands out one lazily created instance per kind of search engine through static getters, so every
 * caller shares the same engine and the state it has loaded. Each engine is created on its first
 * request; for AppSearchEngin that is when its Initialize and native loading run.
 */
namespace SpeedBall.SearchEngine
{
    public class EnginFactory
    {
        /// <summary>
        /// Cached instances, each null until its getter first runs and then reused for the life of
        /// the process.
        /// </summary>
        private static AppSearchEngin appengin;
        private static WebSearchEngin webengine;
        private static LocalFileEngin fileengine;
        private static KeywordsEngine keywordsengine;
       
        public static ISearchEngin GetAppEngine()
        {
            if (appengin == null)
            {
                appengin = new AppSearchEngin();
            }
            return appengin;
        }
        public static ISearchEngin GetWebEngine()
        {
            if (webengine == null)
            {
                webengine = new WebSearchEngin();
            }
            return webengine;
        }

        public static ISearchEngin GetLocalFileEngine()
        {
            if (fileengine == null)
            {
                fileengine = new LocalFileEngin();
            }
            return fileengine;
        } 
        public static ISearchEngin GetKeywordsEngine()
        {
            if (keywordsengine == null)
            {
                keywordsengine = new KeywordsEngine();
            }
            return keywordsengine  ;
        }
    }
}
