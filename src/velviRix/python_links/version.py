"""The plug-in's name and version, for sphe_about."""
NAME = "velviRix"
VERSION = "1.0.0"
