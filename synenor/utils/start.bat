@echo off
net start Jalnelio
