/*
 * String names for five deployment environments: debug, staging, preprod, production and
 * development.
 */
using UnityEngine;

namespace ObvoVan
{
    public class CEnvironmentConstants
    {
        public const string DEBUG = "debug";
        public const string STAGING = "staging";
        public const string PREPROD = "preprod";
        public const string PRODUCTION = "production";
        public const string DEVELOPMENT = "development";
    }
}
